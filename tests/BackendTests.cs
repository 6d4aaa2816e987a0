/*
 * xUnit tests that drive the main form and check the back end's records. Each test works the form
 * through UI helpers: it chooses orders, sets readings, clicks buttons and answers dialogs, then
 * waits for controls to show the expected text. It then reads the saved record back with Commons
 * calls, where code "0" means the record exists and "-1" that it is gone. SaveRoll, Ids, Open, Tap
 * and Query are shared steps, and SaveRoll is also used from other classes. All classes in the
 * "form" collection use one form and xUnit runs them one at a time, so what a test leaves in
 * fields, tabs or ini values is seen by the next. That is why several tests reset them at their
 * end.
 */
using HZH_Controls.Controls;
using HZH_Controls.Forms;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace touch.Tests
{
    /// <summary>Jobs that go through the back-end stand-in.</summary>
    [Collection("form")]
    public class BackendTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test points UI.Form at the one form
        /// the fixture holds.
        /// </summary>
        public BackendTests(FormFixture fixture)
        {
            UI.Form = fixture.Form;
        }

        static string Text(string name)
        {
            return UI.On(() => UI.Ctl<UCTextBoxEx>(name).InputText);
        }

        /// <summary>
        /// The shown record's id lives in ucOncount's Tag, and tests compare it with object Equals,
        /// so the boxed type matters. A boxed int 5 does not equal the string "5". Browsing
        /// therefore expects an int here, while scanning expects a string.
        /// </summary>
        static object ShownId()
        {
            return UI.On(() => UI.Ctl<UCLEDNums>("ucOncount").Tag);
        }

        [Fact]
        public void Choosing_an_order_fills_its_fields_loads_its_lines_and_chooses_the_first()
        {
            UI.ChooseOrder();
            var bill = UI.Ctl<UCComboxGrid>("ucBillCode");
            // The order box shows code and customer joined by "/", while its Tag holds the code
            // alone.
            Assert.Equal("DD20261201/恒达纺织", UI.On(() => bill.TextValue));
            Assert.Equal("DD20261201", UI.On(() => bill.Tag));
            Assert.Equal(2, UI.On(() => UI.Ctl<UCComboxGrid>("ucBillDetail").GridDataSource.Count));
            Assert.Equal("全棉府绸", UI.On(() => UI.Ctl<UCComboxGrid>("ucItem8").TextValue));
            Assert.Equal(new[] { "恒达纺织", "本白", "G2612-01", "K-2301", "150", "120" },
                new[] { Text("ucItem10"), Text("ucItem9"), Text("ucJarno"), Text("ucItem2"), Text("ucItem7"), Text("ucItem1") });
            Assert.Equal("送检数量:3000/20/360/ 备注:先检本白", UI.On(() => UI.Ctl<Label>("labMsg").Text));
        }

        [Fact]
        public void Choosing_an_item_fills_its_fields()
        {
            UI.Choose("ucItem8", "弹力");
            // The fields fill after the choice, so the test first waits for the color and only
            // then reads the rest.
            Assert.True(UI.WaitFor(() => Text("ucItem9") == "黑色"));
            Assert.Equal(new[] { "K-2303", "210", "135", "6900000010031" }, new[] { Text("ucItem2"), Text("ucItem1"), Text("ucItem7"), Text("ucItem11") });
            Assert.Equal("MADLB", UI.On(() => UI.Ctl<UCComboxGrid>("ucBillCode").TextValue));
            // Assert.Equal(3L, object) passes only if the Tag is a boxed long; a boxed int 3 would
            // fail.
            Assert.Equal(3L, UI.On(() => UI.Ctl<UCComboxGrid>("ucItem8").Tag));
        }

        [Fact]
        public void Saving_a_roll_sends_it_with_its_defects_shows_its_id_and_clears_and_the_next_piece_number_comes()
        {
            UI.ChooseOrder();
            // The piece number is read before saving so the test can later expect the next one,
            // for example 07 then "08", both formatted with two digits.
            int piece = int.Parse(Text("ucCheckCode"));
            int id = 0;
            StartTests.WithoutPolling(() =>
            {
                // Both readings and the defect must be in place before the save button is clicked,
                // since the save sends them together; Confirm gives the new record's id.
                UI.On(() => { UI.Ctl<UCLEDNums>("ucOncount").Value = "25.5"; UI.Ctl<UCLEDNums>("ucCutCount").Value = "3.2"; });
                StartTests.AddDefect("破洞", "2");
                UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt1"));
                id = UI.Confirm();
            });
            // The remark ends with the two readings just set, 25.5 and 3.2.
            Assert.Contains(";数量:25.5;重量:3.2)", UI.On(() => UI.Ctl<UCRollText>("ucRollRemark").Text));
            Assert.True(UI.WaitFor(() => UI.Ctl<UCComboxGrid>("ucBillCode").TextValue == "" && UI.Ctl<DataGridView>("checkDetailGrid1").Rows.Count == 1));
            Assert.True(UI.WaitFor(() => Ids("bagGrid").Contains(id)));

            // data is JSON, so the casts use the JToken explicit conversions, for example
            // (double)data["oncount"].
            Result saved = Commons.getCheck(id.ToString()).Result;
            Assert.Equal(25.5, (double)saved.data["oncount"]);
            Assert.Equal("DD20261201", (string)saved.data["billCode"]);
            Assert.Equal(piece.ToString("00"), (string)saved.data["checkCode"]);
            Assert.Equal("破洞", (string)Commons.getCheckDetail(id.ToString()).Result.data[0]["bugname"]);
            UI.ChooseOrder();
            Assert.True(UI.WaitFor(() => Text("ucCheckCode") == (piece + 1).ToString("00")));
        }

        /// <summary>Saves a roll of the first order line and gives its id; the form is cleared after.</summary>
        internal static int SaveRoll(string length)
        {
            // Only the length is set. The wait for an empty order box makes sure the form is
            // cleared before a caller saves the next roll, as the delete test does four times in a
            // row.
            UI.ChooseOrder();
            int id = 0;
            StartTests.WithoutPolling(() =>
            {
                UI.On(() => UI.Ctl<UCLEDNums>("ucOncount").Value = length);
                UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt1"));
                id = UI.Confirm();
            });
            Assert.True(UI.WaitFor(() => UI.Ctl<UCComboxGrid>("ucBillCode").TextValue == ""));
            return id;
        }

        /// <summary>The ids of a list's data rows, as the grid shows them.</summary>
        static int[] Ids(string gridName)
        {
            // The grid's empty new row is skipped. Cell 0 must hold a JValue, since the grid shows
            // JSON rows, and its value is converted to int.
            return UI.On(() => UI.Ctl<DataGridView>(gridName).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => Convert.ToInt32(((JValue)r.Cells[0].Value).Value)).ToArray());
        }

        /// <summary>Chooses the rows of these records as clicks do: the last one clicked is the current row.</summary>
        static void Open(string gridName, params int[] ids)
        {
            var grid = UI.Ctl<DataGridView>(gridName);
            // Settling first and waiting until every id is listed keeps Array.IndexOf below from
            // giving -1, which would make Rows[-1] throw.
            UI.Settle();
            Assert.True(UI.WaitFor(() => ids.All(Ids(gridName).Contains)));
            UI.On(() =>
            {
                int[] listed = Ids(gridName);
                // The current cell is set before the selection is built, because moving the
                // current cell can change which rows are selected. ClearSelection then drops
                // whatever that left, and only the asked-for rows are selected again.
                grid.CurrentCell = grid.Rows[Array.IndexOf(listed, ids.Last())].Cells[0];
                grid.ClearSelection();
                foreach (int id in ids)
                    grid.Rows[Array.IndexOf(listed, id)].Selected = true;
            });
        }

        /// <summary>Taps a row once or twice as a user does, through the grid's own mouse handling. The second tap raises the double-click, which a cell editor opened by the first would take instead, so none may open.</summary>
        static void Tap(DataGridView grid, int rowIndex, int taps)
        {
            // Each press lands 5 pixels inside the cell's top left corner. Its click count rises
            // from 1 to 2, so the second press of a double tap carries Clicks=2.
            var cell = grid.GetCellDisplayRectangle(0, rowIndex, false);
            for (int clicks = 1; clicks <= taps; clicks++)
            {
                var press = new MouseEventArgs(MouseButtons.Left, clicks, cell.X + 5, cell.Y + 5, 0);
                UI.Invoke(grid, "OnMouseDown", press);
                UI.Invoke(grid, "OnMouseUp", press);
            }
            if (taps == 2)
            {
                Assert.False(grid.IsCurrentCellInEditMode, "a cell editor opened");
                UI.Invoke(grid, "OnDoubleClick", EventArgs.Empty);
            }
        }

        /// <summary>Taps the list's last row and presses PageDown, Down and Enter (a scanner ends a code with it): the last row stays current. Then double-taps the empty row and presses 删除: no row is added or left chosen, so nothing is deleted.</summary>
        static void TapEmptyRowThenDelete(string gridName, string deleteButton)
        {
            var grid = UI.Ctl<DataGridView>(gridName);
            // The ids are captured first, so the end checks can compare the list against what it
            // was before any key or tap.
            int[] listed = Ids(gridName);
            UI.On(() =>
            {
                if (listed.Length > 0)
                    Tap(grid, listed.Length - 1, 1);
                foreach (Keys key in new[] { Keys.PageDown, Keys.Down, Keys.Return })
                    UI.Invoke(grid, "OnKeyDown", new KeyEventArgs(key));
                // With three rows the current row must still be 2 after the keys. With an empty
                // list it must be -1, that is, no current row.
                Assert.Equal(listed.Length - 1, grid.CurrentCellAddress.Y);
                Tap(grid, grid.NewRowIndex, 2);
            });
            UI.Click(UI.Ctl<Button>(deleteButton));
            // A confirm dialog may or may not appear when nothing is chosen, so it is answered
            // only if one is visible.
            FrmDialog asked = UI.On(() => Application.OpenForms.OfType<FrmDialog>().FirstOrDefault(f => f.Visible));
            if (asked != null)
                UI.Answer(asked, DialogResult.OK);
            Assert.Equal(listed, Ids(gridName));
            // Every row that was listed must still exist on the back end, with code "0".
            Assert.All(listed, id => Assert.Equal("0", Commons.getCheck(id.ToString()).Result.code));
        }

        static void Query(int id)
        {
            // Only queId is set here. The other query fields keep their values and still narrow
            // the search, which the query test relies on.
            UI.On(() => { UI.Ctl<TabControl>("tabControl1").SelectedIndex = 1; UI.Ctl<UCTextBoxEx>("queId").InputText = id.ToString(); });
            UI.Click(UI.Ctl<Button>("butQuery"));
            Assert.True(UI.WaitFor(() => Ids("checkGrid").SequenceEqual(new[] { id })));
        }

        [Fact]
        public void Up_down_and_change_roll_browse_the_records_and_either_list_opens_one_and_prints_it_again()
        {
            // Up first shows the newest saved roll, then the one before it. Down steps forward
            // again, and stepping past the newest returns to a new record: id 0, remark "新增".
            int first = SaveRoll("11"), second = SaveRoll("12");
            var remark = UI.Ctl<UCRollText>("ucRollRemark");
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnUp"));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), second) && remark.Text == "查看/修改唛头"));
            // Browsing a saved record turns the form's private timer off; returning to a new
            // record turns it back on.
            Assert.False(UI.Get<System.Timers.Timer>(UI.Form, "timer").Enabled);
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnUp"));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), first) && UI.Ctl<UCLEDNums>("ucOncount").Value == "11"));
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnDown"));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), second)));
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnDown"));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), 0) && remark.Text == "新增"));
            Assert.True(UI.Get<System.Timers.Timer>(UI.Form, "timer").Enabled);

            // A double tap on a roll list row opens that record and switches to tab 0; ucBtnExt7
            // then goes back to a new record.
            Open("bagGrid", first);
            UI.On(() => Tap(UI.Ctl<DataGridView>("bagGrid"), Array.IndexOf(Ids("bagGrid"), first), 2));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), first) && UI.Ctl<TabControl>("tabControl1").SelectedIndex == 0));
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt7"));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), 0) && remark.Text == "新增"));

            Query(second);
            Open("checkGrid", second);
            UI.On(() => Tap(UI.Ctl<DataGridView>("checkGrid"), Array.IndexOf(Ids("checkGrid"), second), 2));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), second)));

            // The check code is captured first, so the reprint can be checked against it. It must
            // also stay unchanged on the back end, meaning a reprint issues no new code.
            string code = (string)Commons.getCheck(first.ToString()).Result.data["checkCode"];
            // The list object is kept so the wait can see the grid bound to a new list after
            // clearing.
            object list = UI.On(() => UI.Ctl<DataGridView>("bagGrid").DataSource);
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnClear"));
            Assert.True(UI.WaitFor(() => Text("ucProductionSN") == "" && UI.Ctl<DataGridView>("bagGrid").DataSource != list));
            // Only output written after this offset is searched, so lines from earlier tests
            // cannot match.
            int printed = PrintTests.Printed().Length;
            Open("bagGrid", first);
            UI.Click(UI.Ctl<Button>("button5"));
            UI.Answer(UI.Dialog<FrmConform>(), DialogResult.OK);
            Assert.True(UI.WaitFor(() => PrintTests.Printed().Substring(printed).Contains("id=" + first + ";")));
            // Report fields are joined with "; ", for example "id=7; checkCode=03; ...". The
            // leading space and the trailing ";" make the match a whole field name and a whole
            // value.
            Assert.Contains(" checkCode=" + code + ";", PrintTests.Printed().Substring(printed));
            Assert.Equal(code, (string)Commons.getCheck(first.ToString()).Result.data["checkCode"]);
        }

        [Fact]
        public void The_shown_record_and_the_chosen_rows_of_either_list_are_deleted()
        {
            int chosen = SaveRoll("21"), kept = SaveRoll("22"), last = SaveRoll("23"), shown = SaveRoll("24");
            Open("bagGrid", shown);
            // This record is opened by raising DoubleClick directly rather than through Tap.
            UI.Raise(UI.Ctl<DataGridView>("bagGrid"), "DoubleClick");
            Assert.True(UI.WaitFor(() => Equals(ShownId(), shown)));
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt2"));
            Assert.True(UI.WaitFor(() => UI.Ctl<UCRollText>("ucRollRemark").Text == "删除成功"));
            Assert.Equal("-1", Commons.getCheck(shown.ToString()).Result.code);

            // Once the shown record has been removed, the list must end with the third roll.
            Assert.True(UI.WaitFor(() => Ids("bagGrid").Last() == last));
            int[] listed = Ids("bagGrid");
            Open("bagGrid", chosen, last);
            UI.Click(UI.Ctl<Button>("butBag"));
            UI.Answer(UI.Dialog<FrmDialog>(), DialogResult.OK);
            Assert.True(UI.WaitFor(() => Commons.getCheck(last.ToString()).Result.code == "-1" && Commons.getCheck(chosen.ToString()).Result.code == "-1", 10000, false), "the roll list's rows were not deleted");
            UI.Settle();
            // Only the two chosen rows leave the list; kept and the others stay in their order.
            Assert.Equal(listed.Where(id => id != chosen && id != last), Ids("bagGrid"));
            TapEmptyRowThenDelete("bagGrid", "butBag");

            // The query page searches by order alone with queId empty, and kept, saved earlier,
            // must be its last row.
            UI.On(() => { UI.Ctl<TabControl>("tabControl1").SelectedIndex = 1; UI.Ctl<UCTextBoxEx>("queBillcode").InputText = "DD20261201"; UI.Ctl<UCTextBoxEx>("queId").InputText = ""; });
            UI.Click(UI.Ctl<Button>("butQuery"));
            Assert.True(UI.WaitFor(() => Ids("checkGrid").Last() == kept));
            listed = Ids("checkGrid");
            // Every listed row is chosen, so the delete must empty the list.
            Open("checkGrid", listed);
            UI.Click(UI.Ctl<Button>("butDelete"));
            UI.Answer(UI.Dialog<FrmDialog>(), DialogResult.OK);
            Assert.True(UI.WaitFor(() => Commons.getCheck(kept.ToString()).Result.code == "-1", 10000, false), "the query list's rows were not deleted");
            UI.Settle();
            Assert.Empty(Ids("checkGrid"));
            Assert.All(listed, id => Assert.Equal("-1", Commons.getCheck(id.ToString()).Result.code));
            TapEmptyRowThenDelete("checkGrid", "butDelete");
            // The query order is cleared and tab 0 restored, so later tests start from the entry
            // page.
            UI.On(() => { UI.Ctl<UCTextBoxEx>("queBillcode").InputText = ""; UI.Ctl<TabControl>("tabControl1").SelectedIndex = 0; });

            // a record that the back-end no longer has stays listed, and the error is shown
            int gone = SaveRoll("25");
            // The roll is listed in the query grid first and only then deleted straight on the
            // back end, so the form still shows a row the back end no longer has.
            Query(gone);
            Assert.Equal("0", Commons.delCheck(gone).Result.code);
            foreach (string list in new[] { "checkGrid", "bagGrid" })
            {
                // The remark is emptied before each try, so the wait sees the new error rather
                // than the one left from the previous list.
                UI.On(() => { UI.Ctl<UCRollText>("ucRollRemark").Text = ""; UI.Ctl<TabControl>("tabControl1").SelectedIndex = list == "bagGrid" ? 0 : 1; });
                Open(list, gone);
                UI.Click(UI.Ctl<Button>(list == "bagGrid" ? "butBag" : "butDelete"));
                UI.Answer(UI.Dialog<FrmDialog>(), DialogResult.OK);
                Assert.True(UI.WaitFor(() => UI.Ctl<UCRollText>("ucRollRemark").Text == "发生错误没有这个唛头"), list);
                Assert.Contains(gone, Ids(list));
            }
            UI.On(() => UI.Ctl<UCTextBoxEx>("queId").InputText = "");
        }

        [Fact]
        public void The_query_page_finds_records_by_order_jar_id_item_and_dates_with_totals()
        {
            int id = SaveRoll("31.5");
            UI.On(() =>
            {
                UI.Ctl<UCTextBoxEx>("queBillcode").InputText = "DD20261201";
                UI.Ctl<UCTextBoxEx>("queJarno").InputText = "G2612-01";
                UI.Ctl<UCTextBoxEx>("queItemname").InputText = "府绸";
            });
            Query(id);
            // The total reads as length/count, here 31.5 for one roll.
            Assert.Equal("合计：31.5/1", UI.On(() => UI.Ctl<Label>("labSum").Text));
            // Moving bDate a day ahead leaves no roll in range, so the total becomes 0/0.
            UI.On(() => UI.Ctl<DateTimePicker>("bDate").Value = DateTime.Now.AddDays(1));
            UI.Click(UI.Ctl<Button>("butQuery"));
            Assert.True(UI.WaitFor(() => UI.Ctl<Label>("labSum").Text == "合计：0/0"));
            UI.On(() =>
            {
                // The date and the query fields are restored, since the form is shared with later
                // tests.
                UI.Ctl<DateTimePicker>("bDate").Value = DateTime.Now;
                foreach (string name in new[] { "queBillcode", "queJarno", "queItemname", "queId" })
                    UI.Ctl<UCTextBoxEx>(name).InputText = "";
            });
        }

        [Fact]
        public void Scanning_a_label_id_or_its_url_fills_the_form_and_an_unknown_one_is_reported()
        {
            int id = SaveRoll("41");
            var machine = UI.Ctl<UCTextBoxEx>("ucBagMachine");
            UI.On(() => machine.InputText = id.ToString());
            UI.Raise(machine, "SearchClick");
            // A scan leaves the id in the Tag as a string, unlike browsing, which leaves an int.
            Assert.True(UI.WaitFor(() => Equals(ShownId(), id.ToString()) && UI.Ctl<UCComboxGrid>("ucItem8").TextValue == "全棉府绸"));
            Assert.Equal("DD20261201", UI.On(() => UI.Ctl<UCComboxGrid>("ucBillCode").TextValue));
            Assert.Equal("G2612-01", Text("ucProductionSN"));

            UI.Click(UI.Ctl<UCBtnExt>("ucBtnClear"));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), 0) && Text("ucProductionSN") == ""));
            UI.On(() => machine.InputText = "http://127.0.0.1/label?id=" + id);
            // A URL is reduced to its id parameter, and Enter in the inner text box does the same
            // search as the search button.
            UI.On(() => UI.Invoke(machine.txtInput, "OnKeyDown", new KeyEventArgs(Keys.Return)));
            Assert.True(UI.WaitFor(() => Equals(ShownId(), id.ToString()) && machine.InputText == id.ToString() && Text("ucProductionSN") == "G2612-01"));

            foreach (string unknown in new[] { "999", "abc" })
            {
                UI.On(() => machine.InputText = unknown);
                UI.Raise(machine, "SearchClick");
                // Both a number with no record and a text that is no number give the dialog titled
                // "没有找到这个条码".
                UI.Answer(UI.Dialog<Form>(f => f.Text == "没有找到这个条码"), DialogResult.OK);
            }
            // After the failed scans the form still shows the saved record's piece number, so an
            // unknown code changes nothing.
            Assert.Equal((string)Commons.getCheck(id.ToString()).Result.data["checkCode"], Text("ucCheckCode"));
        }

        [Fact]
        public void Finishing_a_batch_marks_it_done_and_prints_its_list()
        {
            int id = SaveRoll("51");
            UI.ChooseOrder();
            Assert.True(UI.WaitFor(() => UI.Ctl<DataGridView>("bagGrid").Rows.Count > 1));
            int printed = PrintTests.Printed().Length;
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnFinish"));
            Assert.True(UI.WaitFor(() => UI.Ctl<UCRollText>("ucRollRemark").Text == "本缸已经完成"));
            // The list's report begins "=== " plus the template name, so "=== 清单" marks the list's
            // printout.
            Assert.True(UI.WaitFor(() => PrintTests.Printed().Substring(printed).Contains("=== 清单")));
            Assert.Contains("id=" + id + ";", PrintTests.Printed().Substring(printed));

            // A jar number with no rolls empties the roll list, and finishing then refuses to
            // print.
            UI.On(() => UI.Ctl<UCTextBoxEx>("ucProductionSN").InputText = "G2612-99");
            Assert.True(UI.WaitFor(() => UI.Ctl<Label>("labBag").Text == "合计：0/0/0"));
            UI.Settle();
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnFinish"));
            Assert.True(UI.WaitFor(() => UI.Ctl<UCRollText>("ucRollRemark").Text == "当前缸列表没有数据，不能打印清单"));
        }

        [Fact]
        public void New_jar_and_bag_numbers_come_from_the_back_end_and_refresh_the_roll_list()
        {
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnClear"));
            var jar = UI.Ctl<UCTextBoxEx>("ucProductionSN");
            UI.Raise(jar, "SearchClick");
            Assert.True(UI.WaitFor(() => jar.InputText != ""));
            int first = int.Parse(Text("ucProductionSN"));
            UI.Raise(jar, "SearchClick");
            // Each search takes a new jar number, one above the last, and the roll list for the
            // new jar is empty.
            Assert.True(UI.WaitFor(() => jar.InputText == (first + 1).ToString()));
            Assert.True(UI.WaitFor(() => UI.Ctl<Label>("labBag").Text == "合计：0/0/0"));
            var bag = UI.Ctl<UCTextBoxEx>("ucBagNumber");
            UI.Raise(bag, "SearchClick");
            Assert.True(UI.WaitFor(() => bag.InputText != "" && int.Parse(bag.InputText) > 500));
        }

        [Fact]
        public void The_right_password_opens_the_settings_that_save_touch_ini_and_a_wrong_one_does_not()
        {
            UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt5"));
            FrmPass pass = UI.Dialog<FrmPass>();
            // A wrong password gives the "报错？" dialog and no settings form opens.
            UI.On(() => UI.Get<TextBox>(pass, "txtPass").Text = "1234");
            UI.Answer(pass, DialogResult.OK);
            UI.Answer(UI.Dialog<Form>(f => f.Text == "报错？"), DialogResult.OK);
            Assert.False(UI.On(() => Application.OpenForms.OfType<FrmSetting>().Any()));

            UI.Click(UI.Ctl<UCBtnExt>("ucBtnExt5"));
            pass = UI.Dialog<FrmPass>();
            UI.On(() => UI.Get<TextBox>(pass, "txtPass").Text = "8888");
            UI.Answer(pass, DialogResult.OK);
            FrmSetting setting = UI.Dialog<FrmSetting>();
            var grid = UI.Get<DataGridView>(setting, "grid");
            // The "pages" row's value cell is changed and save_Click is invoked by name. touch.ini
            // must then hold "2", and it is set back to "1" for later tests.
            UI.On(() => grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "pages").Cells[1].Value = "2");
            UI.On(() => UI.Invoke(setting, "save_Click", null, EventArgs.Empty));
            Assert.Equal("2", UI.Ini("pages"));
            UI.SetIni("pages", "1");
        }
    }
}
