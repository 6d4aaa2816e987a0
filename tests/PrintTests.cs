/*
 * Drives saving and order selection on the shared form, then checks what was appended to
 * printout.txt and what the settings file holds. It covers the label printed on save, the list
 * printed for the line, and the templates fetched for a chosen order. Each check reads only the
 * text written after its own start offset, so output from earlier tests cannot satisfy it.
 */
using HZH_Controls.Controls;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace touch.Tests
{
    /// <summary>Printing through the report stand-in, which writes what it prints to printout.txt.</summary>
    [Collection("form")]
    public class PrintTests
    {
        public PrintTests(FormFixture fixture)
        {
            UI.Form = fixture.Form;
        }

        /// <summary>
        /// Returns an empty string before anything has been printed, so the start offset taken from
        /// it is then 0.
        /// </summary>
        internal static string Printed()
        {
            return File.Exists("printout.txt") ? File.ReadAllText("printout.txt") : "";
        }

        [Fact]
        public void Saving_prints_a_label_with_the_chosen_template_remembers_it_and_prints_the_list_of_the_line()
        {
            UI.ChooseOrder();
            int before = Printed().Length;
            int id = 0;
            // The timer is stopped so the 61.5 typed into the counter is not replaced by a device
            // reading before the save dialog copies it.
            StartTests.WithoutPolling(() =>
            {
                UI.On(() => UI.Ctl<UCLEDNums>("ucOncount").Value = "61.5");
                UI.Raise(UI.Ctl<UCDropDownBtn>("ucPrintBtn"), "BtnClick", "条形码");
                id = UI.Confirm();
            });
            Assert.True(UI.WaitFor(() => Printed().Substring(before).Contains("=== 条形码 copies=1")));
            Assert.Contains("id=" + id + "; checkCode=", Printed().Substring(before));
            Assert.Contains("item8=全棉府绸; item9=本白; taskNo=G2612-01; oncount=61.5", Printed().Substring(before));
            Assert.Equal("条形码", UI.Ini("PrintTemplate-check", "批发管家"));

            UI.ChooseOrder();
            before = Printed().Length;
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt6"));
            int listed = UI.Confirm();
            Assert.True(UI.WaitFor(() => Printed().Substring(before).Contains("=== 订单唛头1")));
            Assert.Contains("id=" + id + ";", Printed().Substring(before));
            Assert.Contains("id=" + listed + ";", Printed().Substring(before));
        }

        [Fact]
        public void Choosing_an_order_downloads_its_templates_for_the_print_lists_and_makes_one_the_default()
        {
            // Deleting the two files first means that finding them afterwards shows they were
            // downloaded, not left over from an earlier run.
            File.Delete(Path.Combine("打印", "唛头", "府绸标签.grf"));
            File.Delete(Path.Combine("打印", "唛头", "恒达唛头.grf"));
            UI.ChooseOrder();
            Assert.True(UI.WaitFor(() => UI.Ctl<UCRollText>("ucRollRemark").Text.StartsWith("下载订单模版成功")));
            Assert.Contains("恒达唛头", UI.On(() => UI.Ctl<UCDropDownBtn>("ucPrintBtn").Btns));
            Assert.Contains("QuerySQL=select id, checkCode, item8", File.ReadAllText(Path.Combine("打印", "唛头", "府绸标签.grf")));
            // The expected names are put in ordinal order, so this assertion also fixes the order
            // of the second print list.
            Assert.Equal(new[] { "府绸标签", "恒达唛头", "条形码", "清单", "订单唛头1" }.OrderBy(n => n, System.StringComparer.Ordinal), UI.On(() => UI.Ctl<UCDropDownBtn>("ucPrintBtn2").Btns));
            Assert.Equal("恒达唛头", UI.Ini("PrintTemplate-check", "批发管家"));
        }
    }
}
