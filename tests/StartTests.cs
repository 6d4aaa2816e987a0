/*
 * Exercises the form's local behaviour through the shared form fixture: start-up state, defect
 * rows and their totals, grading, the preset panel, moving controls and saving their layout, the
 * defect panel's two sizes, the column layouts written on close, and rounding. Tests change ini
 * values and control states that later tests see, so each one puts back what it changes, such as
 * the layout key, the append checkbox and control positions. WithoutPolling is also used by
 * PrintTests.
 */
using HZH_Controls.Controls;
using HZH_Controls.Forms;
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace touch.Tests
{
    /// <summary>Jobs that need no back-end: start, defects, presets, layout, the defect panel, close.</summary>
    [Collection("form")]
    public class StartTests
    {
        /// <summary>
        /// Every test works on the one form owned by the fixture, which the UI helpers reach
        /// through UI.Form.
        /// </summary>
        public StartTests(FormFixture fixture)
        {
            UI.Form = fixture.Form;
        }

        [Fact]
        public void Start_reads_the_settings_opens_the_ports_and_closes_the_loading_dialog()
        {
            // The ports and the timer are read from private fields, because start-up leaves no
            // visible sign of them.
            fzerpSP sp = UI.Get<fzerpSP>(UI.Form, "SP");
            Assert.True(UI.Get<SerialPort>(sp, "mabiao").IsOpen);
            Assert.True(UI.Get<SerialPort>(sp, "chen").IsOpen);
            Assert.True(UI.Get<System.Timers.Timer>(UI.Form, "timer").Enabled);
            Assert.Equal("00", UI.Get<string>(UI.Form, "dispFormat"));
            Assert.False(Application.OpenForms.OfType<FrmTestLoading>().Any());
            // After start the defect panel holds twelve buttons, and the preset panel stays hidden
            // until a keyboard button opens it.
            Assert.Equal(12, UI.On(() => UI.Ctl<UCPanelTitle>("ucPanelBugs").Controls.OfType<UCBtnExt>().Count()));
            Assert.False(UI.On(() => UI.Ctl<UCPanelTitle>("ucSelPanel").Visible));
            Assert.Equal(new[] { "唛头列表", "标签查询" }, UI.On(() => UI.Ctl<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray()));
            Assert.True(UI.On(() => UI.Ctl<UCBtnExt>("ucBtnExt1").Enabled));
        }

        [Fact]
        public void A_defect_button_adds_a_scored_row_and_the_totals_grade_the_roll()
        {
            var grid = UI.Ctl<DataGridView>("checkDetailGrid1");
            var keypad = UI.Ctl<UCKeyBorderNum4>("ucKeyBorderNum41");
            var bugmsg = UI.Ctl<Label>("labBugmsg");
            WithoutPolling(() =>
            {
                // A width of 150 and a counter of 10 fix the area term, so 3600*4/(150*10) gives
                // the 9.6 asserted below.
                UI.On(() => { grid.Rows.Clear(); UI.Ctl<UCTextBoxEx>("ucItem6").InputText = "150"; UI.Ctl<UCLEDNums>("ucOncount").Value = "10"; });
                AddDefect("破洞", "4");
                Assert.Equal(new object[] { "破洞", "10", "1", "4" }, UI.On(() => new[] { grid.Rows[0].Cells[0].Value, grid.Rows[0].Cells[3].Value, grid.Rows[0].Cells[4].Value, grid.Rows[0].Cells[5].Value }));
                Assert.Equal("合计:疵点数:1 扣分:4 百m2扣分:9.6", UI.On(() => bugmsg.Text));

                // The user code's search button adds a 产量 row scoring 0, which leaves three rows:
                // the defect, that row and the grid's new row.
                UI.Raise(UI.Ctl<UCTextBoxEx>("ucUserCode"), "SearchClick");
                Assert.True(UI.WaitFor(() => grid.Rows.Count == 3 && (string)grid.Rows[1].Cells[0].Value == "产量" && (string)grid.Rows[1].Cells[5].Value == "0"));
                Assert.False(UI.On(() => keypad.Visible));

                // The counter now reads 14 and the defect sits at 10, so the continuous count is
                // 14-10+1 = 5.
                UI.On(() => { grid.ClearSelection(); grid.Rows[0].Selected = true; UI.Ctl<UCLEDNums>("ucOncount").Value = "14"; });
                UI.Click(UI.Ctl<Button>("butLianxu"));
                UI.Answer(UI.Dialog<FrmInputs>(), DialogResult.OK);
                Assert.True(UI.WaitFor(() => (string)grid.Rows[0].Cells[4].Value == "5" && (string)grid.Rows[0].Cells[7].Value == "从10米到14米是疵点[破洞]"));
                UI.On(() => UI.Ctl<UCLEDNums>("ucOncount").Value = "20");
                UI.Click(UI.Ctl<Button>("butLianxu"));
                // Cancelling the meter dialog must leave the count of 5 unchanged.
                UI.Answer(UI.Dialog<FrmInputs>(), DialogResult.Cancel);
                Assert.Equal("5", UI.On(() => (string)grid.Rows[0].Cells[4].Value));

                // Deleting the 产量 row leaves the defect and the new row, and the totals keep a
                // count of 5 and a score of 4.
                UI.On(() => { grid.ClearSelection(); grid.Rows[1].Selected = true; });
                UI.Click(UI.Ctl<Button>("button1"));
                Assert.True(UI.WaitFor(() => grid.Rows.Count == 2 && bugmsg.Text.StartsWith("合计:疵点数:5 扣分:4")));
                UI.On(() => grid.Rows.Clear());
            });
        }

        [Fact]
        public void The_grade_follows_the_score_per_100_square_metres_and_stays_when_autoGrade_is_off()
        {
            var grid = UI.Ctl<DataGridView>("checkDetailGrid1");
            Func<string> grade = () => UI.On(() => (string)UI.Invoke(UI.Form, "getGrade"));
            WithoutPolling(() =>
            {
                // With width 150 and 10 metres the score is 3600*points/1500: 3 points give 7.2
                // (A), 6 give 14.4 (B, above 12.5), and 8 give 19.2 (C, above 17.2).
                UI.On(() => { grid.Rows.Clear(); UI.Ctl<UCTextBoxEx>("ucItem6").InputText = "150"; UI.Ctl<UCLEDNums>("ucOncount").Value = "10"; });
                AddDefect("油污", "3");
                Assert.Equal("A", grade());
                AddDefect("油污", "3");
                Assert.Equal("B", grade());
                AddDefect("油污", "2");
                Assert.Equal("C", grade());
                // Once the rows are cleared a recomputed score would be 0. A C that survives the
                // re-sum therefore shows grading was skipped, and an A after the next re-sum shows
                // it ran.
                UI.SetIni("autoGrade", "1");
                UI.On(() => grid.Rows.Clear());
                UI.Call("sumcheckDetailGrid1");
                Assert.Equal("C", grade());
                UI.SetIni("autoGrade", "0");
                UI.Call("sumcheckDetailGrid1");
                Assert.Equal("A", grade());
            });
        }

        [Fact]
        public void The_keyboard_button_opens_the_presets_that_fill_or_append_and_close_hides_them()
        {
            var remark = UI.Ctl<UCTextBoxEx>("ucRemark");
            var panel = UI.Ctl<UCPanelTitle>("ucSelPanel");
            Func<string, UCBtnExt> preset = text => UI.On(() => UI.Ctl<Panel>("ucSelPanel2").Controls.OfType<UCBtnExt>().Single(b => b.BtnText == text));
            // The remark starts as 旧 with append off, so the first preset must replace the text
            // rather than add to it.
            UI.On(() => { remark.InputText = "旧"; UI.Ctl<CheckBox>("selPanelCheck").Checked = false; });
            UI.Raise(remark, "KeyboardClick");
            Assert.True(UI.WaitFor(() => panel.Visible && UI.Ctl<Panel>("ucSelPanel2").Controls.Count == 4));
            UI.Click(preset("有异味"));
            Assert.True(UI.WaitFor(() => !panel.Visible && remark.InputText == "有异味"));

            UI.Raise(remark, "KeyboardClick");
            // With append on, the second preset is joined after a comma.
            UI.On(() => UI.Ctl<CheckBox>("selPanelCheck").Checked = true);
            UI.Click(preset("需复检"));
            Assert.True(UI.WaitFor(() => !panel.Visible && remark.InputText == "有异味,需复检"));

            // The user code field opens its own presets, and closing the panel must leave the
            // remark alone; the checkbox is reset at the end for later tests.
            UI.Raise(UI.Ctl<UCTextBoxEx>("ucUserCode"), "KeyboardClick");
            Assert.True(UI.WaitFor(() => panel.Visible && preset("003") != null));
            UI.Click(UI.Ctl<Button>("selPanelcloseBtn"));
            Assert.True(UI.WaitFor(() => !panel.Visible));
            Assert.Equal("有异味,需复检", UI.On(() => remark.InputText));
            UI.On(() => UI.Ctl<CheckBox>("selPanelCheck").Checked = false);
        }

        [Fact]
        public void F10_lets_controls_move_button2_saves_their_places_the_start_applies_them_and_reset_clears_them()
        {
            var item1 = UI.Ctl<UCTextBoxEx>("ucItem1");
            var panelMain = UI.Ctl<Panel>("panelMain");
            var dragger = UI.Get<FormDragging>(UI.Form, "FormDragger");
            System.Drawing.Point home = UI.On(() => item1.Location);
            // F10 is sent through OnKeyDown, which turns dragging on and widens panelMain to the
            // screen.
            UI.On(() => UI.Invoke(UI.Form, "OnKeyDown", new KeyEventArgs(Keys.F10)));
            Assert.True(dragger.Enabled);
            Assert.Equal(Screen.PrimaryScreen.Bounds.Width, UI.On(() => panelMain.Width));

            UI.On(() => item1.Location = new System.Drawing.Point(300, 700));
            UI.Click(UI.Ctl<Button>("button2"));
            // Cancelling the restart prompt keeps the form open, so the saved layout can be
            // checked in place.
            UI.Answer(UI.Dialog<FrmDialog>(), DialogResult.Cancel);
            // Each entry is name=x,y,caption,width followed by a bar; for ucItem1 the caption is
            // its label 克重 and the width is 254.
            Assert.Contains("|ucItem1=300,700,克重,254|", UI.Ini("InputPosition-checknet"));
            Assert.False(dragger.Enabled);
            Assert.Equal(527, UI.On(() => panelMain.Width));

            UI.On(() => item1.Location = home);
            // After item1 is moved back home, calling initPostion shows that the saved place is
            // read back from the ini.
            UI.Call("initPostion");
            Assert.Equal(new System.Drawing.Point(300, 700), UI.On(() => item1.Location));

            UI.Click(UI.Ctl<Button>("cancelPositonBtn"));
            UI.Answer(UI.Dialog<FrmDialog>(), DialogResult.Cancel);
            // Reset writes an empty layout, which initPostion then finds no entries in.
            Assert.Equal("", UI.Ini("InputPosition-checknet"));
            UI.On(() => item1.Location = home);
        }

        [Fact]
        public void A_click_on_the_defect_panel_widens_it_with_large_buttons_and_a_second_restores_it()
        {
            var bugs = UI.Ctl<UCPanelTitle>("ucPanelBugs");
            UI.Click(bugs);
            // Widened, the panel starts at the left edge, spans the screen less 20 and has
            // 150-wide buttons; the second click restores 527 and 480 with 80-wide buttons.
            Assert.True(UI.WaitFor(() => bugs.Left == 0 && bugs.Width == Screen.PrimaryScreen.Bounds.Width - 20 && bugs.Controls.OfType<UCBtnExt>().All(b => b.Width == 150)));
            UI.Click(bugs);
            Assert.True(UI.WaitFor(() => bugs.Left == 527 && bugs.Width == 480 && bugs.Controls.OfType<UCBtnExt>().All(b => b.Width == 80)));
            // Rebuilding the buttons on each click must not add to them, so there are still twelve
            // controls.
            Assert.Equal(12, UI.On(() => bugs.Controls.Count));
        }

        [Fact]
        public void Closing_saves_the_column_layouts_of_the_three_pick_lists()
        {
            UI.On(() => UI.Ctl<UCComboxGrid>("ucBillCode").GridColumns[1].Width = 222);
            // OnFormClosed is invoked directly so the handler saves without closing the shared
            // form.
            UI.On(() => UI.Invoke(UI.Form, "OnFormClosed", new FormClosedEventArgs(CloseReason.UserClosing)));
            var bill = Newtonsoft.Json.JsonConvert.DeserializeObject<DataGridViewColumnEntity[]>(UI.Ini("billColstr"));
            Assert.Equal(new[] { "billCode", "companyname", "remark" }, bill.Select(c => c.DataField));
            // The 222 set on the second column must survive the round trip through JSON.
            Assert.Equal(222, bill[1].Width);
            Assert.Contains("\"itemspec\"", UI.Ini("itemColstr"));
            Assert.Contains("\"productionColor\"", UI.Ini("detailColstr"));
        }

        [Fact]
        public void Rounding_follows_the_round_setting_and_the_piece_number_counts_on_locally_without_codeDESC_0()
        {
            // roundToFormat takes its decimal places from the dispFormat ini value, and the
            // expected numbers assume two places.
            Func<double, double> round = d => (double)UI.Call("roundToFormat", d, "dispFormat");
            UI.SetIni("round", "1");
            // round=1 rounds up (1.231 to 1.24), 3 rounds down (1.239 to 1.23), and 2 rounds to
            // nearest (1.235 to 1.24, 1.234 to 1.23).
            Assert.Equal(1.24, round(1.231));
            UI.SetIni("round", "3");
            Assert.Equal(1.23, round(1.239));
            UI.SetIni("round", "2");
            Assert.Equal(1.24, round(1.235));
            Assert.Equal(1.23, round(1.234));

            UI.SetIni("codeDESC", "1");
            UI.On(() => UI.Ctl<UCTextBoxEx>("ucCheckCode").InputText = "05");
            // Piece number 05 is followed by 06, keeping its two digits.
            Assert.Equal("06", UI.On(() => ((System.Threading.Tasks.Task<string>)UI.Invoke(UI.Form, "nextPibuCode")).Result));
            // codeDESC is set back to 0 for the tests that follow.
            UI.SetIni("codeDESC", "0");
        }

        /// <summary>Adds a defect by its button, with a 4-point score from the keypad.</summary>
        internal static void AddDefect(string name, string score)
        {
            var grid = UI.Ctl<DataGridView>("checkDetailGrid1");
            var keypad = UI.Ctl<UCKeyBorderNum4>("ucKeyBorderNum41");
            // The row count before the click lets the wait below tell a new row from one that was
            // already there.
            int rows = UI.On(() => grid.Rows.Count);
            UI.Click(UI.On(() => UI.Ctl<UCPanelTitle>("ucPanelBugs").Controls.OfType<UCBtnExt>().First(b => b.BtnText == name)));
            Assert.True(UI.WaitFor(() => keypad.Visible));
            // The keypad's digits are labels, so the score is chosen by matching a label's text.
            UI.Click(UI.On(() => keypad.Controls.OfType<Label>().Single(l => l.Text == score)));
            Assert.True(UI.WaitFor(() => !keypad.Visible && grid.Rows.Count == rows + 1));
        }

        /// <summary>Runs a step with the counter and scale polling stopped, so the read-outs stay as set.</summary>
        internal static void WithoutPolling(Action step)
        {
            var timer = UI.Get<System.Timers.Timer>(UI.Form, "timer");
            timer.Enabled = false;
            // Disabling a System.Timers.Timer does not stop an Elapsed call that is already
            // running, so the pause lets one finish before the step sets the read-outs.
            System.Threading.Thread.Sleep(800);
            try
            {
                step();
            }
            finally
            {
                // The timer is turned back on even when the step fails, because the next test
                // expects it to be running.
                timer.Enabled = true;
            }
        }
    }
}
