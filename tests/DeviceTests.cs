/*
 * UI tests for the length counter and the scale. Two tests feed readings live by appending a line
 * such as "length 33.21" to device.in, then wait for the LED to show it. The others call the
 * form's reply handlers directly with a chosen ini mode and compare what is shown. Each test that
 * changes an ini value sets it back in a finally block, because the form and its ini are shared
 * with later tests. Counter and Scale set the mode before the call, so each assertion decodes its
 * reply under the mode it names.
 */
using HZH_Controls.Controls;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace touch.Tests
{
    /// <summary>The length counter and the scale, live through the device stand-in, and the decoding of their replies.</summary>
    [Collection("form")]
    public class DeviceTests
    {
        public DeviceTests(FormFixture fixture)
        {
            UI.Form = fixture.Form;
        }

        static void Device(string line)
        {
            File.AppendAllText("/tmp/touch-devices/device.in", line + "\n");
        }

        static string Length()
        {
            return UI.On(() => UI.Ctl<UCLEDNums>("ucOncount").Value);
        }

        static string Weight()
        {
            return UI.On(() => UI.Ctl<UCLEDNums>("ucCutCount").Value);
        }

        [Fact]
        public void The_counter_reading_shows_every_tick_and_clear_zeroes_the_counter()
        {
            Device("length 33.21");
            Assert.True(UI.WaitFor(() => Length() == "33.21"));
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnClear"));
            // Clear zeroes the counter, so the LED shows "0" rather than the last reading.
            Assert.True(UI.WaitFor(() => Length() == "0"));
        }

        [Fact]
        public void The_scale_weight_shows_every_tick()
        {
            Device("weight 7.5");
            // The weight is shown with two decimals, so 7.5 appears as "7.50".
            Assert.True(UI.WaitFor(() => Weight() == "7.50"));
            // A zero weight is fed at the end so later tests do not see this reading.
            Device("weight 0");
        }

        static string Counter(string mode, string reply)
        {
            UI.SetIni("InputMode", mode);
            UI.Invoke(UI.Form, "getCommData", reply);
            // The result joins the length and the unit label, for example "12.34/米数".
            return Length() + "/" + UI.On(() => UI.Ctl<Label>("labText").Text);
        }

        static string Scale(string mode, string reply)
        {
            UI.SetIni("CHENInputMode", mode);
            UI.Invoke(UI.Form, "getChenData", reply);
            return Weight();
        }

        [Fact]
        public void Each_counter_mode_decodes_its_reply()
        {
            StartTests.WithoutPolling(() =>
            {
                try
                {
                    Assert.Equal("12.34/米数", Counter("1", "01 03 04 04 D2 00 00 00 00"));
                    Assert.Equal("700.01/米数", Counter("8", "01 03 04 11 71 00 01 00 00"));
                    Assert.Equal("-1.5/米数", Counter("1", "01 03 04 FF 6A FF FF 00 00"));
                    Assert.Equal("24/码数", Counter("4", "01 03 0A 09 60 00 00 00 00 00 00 00 02"));
                    Assert.Equal("12.35/码数", Counter("5", "01 03 16 00 01 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 30 39 00 00"));
                    Assert.Equal("12.35/米数", Counter("5", "07 01 03 16 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 30 39 00 00 00 00 00 00"));
                    Assert.Equal("-12.34/码数", Counter("5", "01 03 16 00 01 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 FF FF CF CC 00 00"));
                    // a frame that comes in two reads
                    Assert.Equal("-12.34/码数", Counter("5", "01 03 16 00 01 00 00 00 00 00"));
                    Assert.Equal("12.35/码数", Counter("5", "00 00 00 00 00 00 00 00 00 00 00 00 00 30 39 00 00"));
                    Assert.Equal("12.34/米数", Counter("6", "55 AA 02 00 02 00 04 D2"));
                    Assert.Equal("1.5/码数", Counter("6", "55 AA 02 00 11 00 00 0F"));
                    Assert.Equal("5.12/码数", Counter("7", "64 03 04 02 00 00 00 00 00 00"));
                    Assert.Equal("-5.12/码数", Counter("7", "64 03 04 FE 00 FF FF 00 00 00"));
                    // In mode 0 the reply is text, where a trailing M gives 米数 and Y gives 码数.
                    Assert.Equal("12.3/米数", Counter("0", " 12.3M"));
                    Assert.Equal("8.1/码数", Counter("0", "8.1Y"));
                    // A reply that yields no reading leaves the previous one, 8.1/码数, shown.
                    Assert.Equal("8.1/码数", Counter("0", "-1"));
                    UI.SetIni("biliA", "2");
                    // biliA scales the counter reading, so with 2 the same reply gives 12.34 × 2 =
                    // 24.68.
                    Assert.Equal("24.68/码数", Counter("1", "01 03 04 04 D2 00 00 00 00"));
                }
                finally
                {
                    UI.SetIni("biliA", "1");
                    UI.SetIni("InputMode", "1");
                }
            });
        }

        [Fact]
        public void Each_scale_mode_decodes_its_frame()
        {
            StartTests.WithoutPolling(() =>
            {
                try
                {
                    Assert.Equal("12.34", Scale("0", "wn0012.34kg"));
                    // A frame with no weight in it leaves the previous 12.34 in place.
                    Assert.Equal("12.34", Scale("0", "ST,GS"));
                    Assert.Equal("43.21", Scale("2", "=12.34"));
                    Assert.Equal("12.34", Scale("3", "gk43.21nw"));
                    Assert.Equal("12.34", Scale("4", "ST,GS,+0012.34kg"));
                    Assert.Equal("512.34", Scale("5", "02 00 34 12 05 00"));
                    UI.SetIni("BiliC", "2");
                    // BiliC scales the weight the same way: 12.34 × 2 = 24.68.
                    Assert.Equal("24.68", Scale("0", "wn12.34kg"));
                }
                finally
                {
                    UI.SetIni("BiliC", "1");
                    UI.SetIni("CHENInputMode", "0");
                }
            });
        }

        [Fact]
        public void A_counter_reading_that_carries_PRINT_saves_and_prints_without_asking()
        {
            UI.ChooseOrder();
            int before = PrintTests.Printed().Length;
            StartTests.WithoutPolling(() =>
            {
                try
                {
                    // The patch count is taken off the reading before saving, so 19.2 with 0.6 is
                    // saved and printed as 18.6.
                    UI.On(() => UI.Ctl<UCTextBoxEx>("ucPatchCount").InputText = "0.6");
                    Counter("0", "19.2M-PRINT");
                    Assert.True(UI.WaitFor(() => UI.Ctl<UCRollText>("ucRollRemark").Text.StartsWith("新增成功")));
                }
                finally
                {
                    UI.SetIni("InputMode", "1");
                }
            });
            // Only output written after the offset is searched, so an earlier roll of the same
            // length cannot match.
            Assert.True(UI.WaitFor(() => PrintTests.Printed().Substring(before).Contains("oncount=18.6")));
        }
    }
}
