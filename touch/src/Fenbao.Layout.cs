/*
 * Handles layout and lookup on the main form. After F10, controls can be dragged; button2 saves
 * each control's place, caption and width into the InputPosition-checknet setting, initPostion
 * applies them back, and the reset button empties the setting. It also loads a roll from a scanned
 * code, finishes a batch with an optional list print, fills a field from the preset panel, toggles
 * the defect panel's width and saves the pick-list column layouts on close. Form1_Load sizes the
 * window, starts the back thread and shows the loading dialog modally; that dialog's action waits
 * until m_is_loading turns false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using HZH_Controls;
using HZH_Controls.Controls;
using Newtonsoft.Json.Linq;
using touch.tools;

namespace touch
{
    partial class Fenbao
    {
        /// <summary>
        /// Dragging stays off until F10 is pressed; the wider panel gives room to move controls,
        /// and button2_Click sets the width back to 527.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F10)
            {
                FormDragger.Enabled = true;
                panelMain.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                 
            }
        }

        private void label1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // The press records the mouse in screen coordinates and the label's place in its
            // parent; label1_MouseMove adds the mouse's travel since then to that place.
            m_lastMPoint = Control.MousePosition;
            m_lastPoint = (sender as Label).Location;
        }

        private void label1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a left-button drag while FormDragger is on moves the label: pressed at mouse
            // (100,100) with the label at (20,30), a mouse at (110,95) puts it at (30,25).
            if (e.Button == MouseButtons.Left && FormDragger.Enabled)
            {
                
                (sender as Label).Location = new System.Drawing.Point(m_lastPoint.X + Control.MousePosition.X - m_lastMPoint.X, m_lastPoint.Y + Control.MousePosition.Y - m_lastMPoint.Y);
            }
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            FormDragger.Enabled = false;
            panelMain.Width = 527;
            // Entries take the form name=x,y,caption,width followed by a bar that ends every
            // entry, and initPostion relies on that bar to cut them out.
            string layout = "";
            string caption = "";
            foreach (Control c in panelMain.Controls)
            {
                // Controls of any other type keep an empty caption and a width of 0.
                caption = "";
                int width = 0;
                if (c is UCTextBoxEx)
                {
                    caption = ((UCTextBoxEx)c).LabInput;
                    width = c.Width;
                }
                else if (c is System.Windows.Forms.Label)
                {
                    caption = c.Text;
                    width = c.Width;
                }
                else if (c is UCComboxGrid)
                {
                    caption = c.Name;
                    width = c.Width;
                }
                else if (c is UCRadioButton)
                {
                    caption = ((UCRadioButton)c).TextValue;
                    width = c.Width;
                }
                else if (c is UCBtnExt)
                {
                    caption = ((UCBtnExt)c).BtnText;
                    width = c.Width;
                }
                // The two layout buttons are left out of the layout, so initPostion never moves
                // them.
                if (c.Name == "button2" || c.Name == "cancelPositonBtn")
                    continue;
                layout = layout + c.Name + "=" + c.Location.X + "," + c.Location.Y + "," + caption + "," + width + "|";
            }
            // For ucItem1 at (300,700) with label 克重 and width 254, the string holds
            // ucItem1=300,700,克重,254 followed by a bar.
            ini.writeIni("TOUCH", "InputPosition-checknet", layout);
            // The saved layout is applied by initPostion, so a restart is offered; Cancel keeps
            // the form running with the controls where they are.
            if (HZH_Controls.Forms.FrmDialog.ShowDialog(this, "是否确定重启应用？", "重启应用") == DialogResult.OK)
            {
                // Closing first saves what FormClosed saves (the column layouts).
                Close();
                Application.Restart();
            }
        }
        void initPostion()
        {
            // Each control looks up its own entry by searching for its name followed by '='; a
            // control with no entry keeps its designer place.
            string layout = ini.readIni("InputPosition-checknet");

            foreach (Control c in panelMain.Controls)
            {

                int p = layout.IndexOf(c.Name + "=");
                if (p < 0) continue;
                // rest runs from just after name= to the end of the layout, and entry is cut at
                // the first bar, which button2_Click writes after every entry.
                string rest = layout.Substring(p + (c.Name + "=").Length, layout.Length - (p + (c.Name + "=").Length));
                string entry = rest.Substring(0, rest.IndexOf("|"));
                // An empty entry is skipped, and so is one holding '='; in both cases the control
                // stays where it is.
                if (entry.Length > 1)
                {
                    if (entry.IndexOf("=") > 0) continue;
                    // The fields are x, y, caption and width: 300,700,克重,254 gives a text box the
                    // label 克重, width 254 and the place (300,700).
                    string[] fields = entry.Split(',');
                    if (c is UCTextBoxEx)
                    {
                        ((UCTextBoxEx)c).LabInput = fields[2];
                        if (fields.Length > 3) c.Width = Convert.ToInt32(fields[3]);
                    }
                    else if (c is System.Windows.Forms.Label)
                    {
                        c.Text = fields[2];
                    }
                    else if (c is UCComboxGrid)
                    {
                        // For a combo grid a stored width of 0 is read as 429.
                        if (fields.Length > 3) c.Width = Convert.ToInt32(fields[3]) == 0 ? 429 : Convert.ToInt32(fields[3]);
                    }
                    else if (c is UCRadioButton)
                    {
                        ((UCRadioButton)c).TextValue = fields[2];
                    }
                    // Every control with a usable entry is moved, whatever its type, even when
                    // nothing else was applied to it.
                    c.Location = new System.Drawing.Point(Convert.ToInt32(fields[0]), Convert.ToInt32(fields[1]));
                }
            }
        }

        private void cancelPositonBtn_Click(object sender, System.EventArgs e)
        {
            // With an empty layout initPostion finds no entry, so every control keeps its designer
            // place.
            ini.writeIni("TOUCH", "InputPosition-checknet", "");

            if (HZH_Controls.Forms.FrmDialog.ShowDialog(this, "是否确定重启应用？", "重启应用") == DialogResult.OK)
            {
                // Closing first saves what FormClosed saves (the column layouts).
                Close();
                Application.Restart();
            }
        }

        private void ucKeyBorderNum41_Load(object sender, EventArgs e)
        {

        }

        private void ucBagNumber_TextChanged_1(object sender, EventArgs e)
        {
            // Any change to the bag number reloads the bag list.
            bagQuery();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The three pick lists' columns, including widths the user changed, are saved as JSON
            // under detailColstr, itemColstr and billColstr.
            Commons.ini.writeIni("detailColstr", Newtonsoft.Json.JsonConvert.SerializeObject(this.ucBillDetail.GridColumns));
            Commons.ini.writeIni("itemColstr", Newtonsoft.Json.JsonConvert.SerializeObject(this.ucItem8.GridColumns));
            Commons.ini.writeIni("billColstr", Newtonsoft.Json.JsonConvert.SerializeObject(this.ucBillCode.GridColumns));
        }

        private void ucRollRemark_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // The window spans the screen's width and its height less 60.
            int windowHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 60;
            int windowWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            this.Size = new System.Drawing.Size(windowWidth, windowHeight);
            // backThreadFunc runs on a background thread, so it does not keep the process alive
            // after the form closes.
            m_back_thread = new Thread(() =>
            {
                backThreadFunc();
            });
            m_back_thread.IsBackground = true;
            m_back_thread.Start();

            InitAfterConstructor();
            // The loading dialog's action checks every 100 ms and returns once m_is_loading is
            // false.
            frmLoading.BackgroundWorkAction = () =>
            {
                while (m_is_loading)
                {
                    Thread.Sleep(100);
                }
                m_is_loading = false;
            };

            // The update check runs on the thread pool so the load does not wait for it.
            ThreadPool.QueueUserWorkItem(new WaitCallback((object state) =>
            {
                FrmTestLoading.checkUpdate();
            }));
            this.Show();
            // The form is shown first and the loading dialog is then shown modally over it, so
            // Form1_Load does not return until that dialog closes.
            frmLoading.ShowDialog();
            Console.WriteLine(touch.tools.Utils.Reverse("23.42"));


        }

        private async System.Threading.Tasks.Task barcodeChange(string text)
        {
            // A code that is not a number is no label's id, so it is reported as not found.
            long id;
            // A numeric code is looked up with getCheckFill, passing "99" and the id; the reply's
            // data is a JSON object mapping field names to values.
            Result result = long.TryParse(text, out id) ? await Commons.getCheckFill("99", id) : Result.error(text);
            if (result.code == "0")
            {
                Dictionary<string, object> dic = Commons.DeserializeStringToDictionary<string, object>(Convert.ToString(result.data));
                foreach (KeyValuePair<string, object> kvp in dic)
                {
                    Console.WriteLine(kvp.Key + kvp.Value?.ToString());
                    // Three keys carry ids that go into Tags: itemid into ucItem8, billdetailid
                    // into ucBillDetail, and checkinfoid into ucOncount, which checkSave later
                    // reads as the record's id.
                    if (kvp.Key == "itemid")
                    {
                        ucItem8.Tag= Convert.ToString(kvp.Value);
                    }
                    else if (kvp.Key == "billdetailid")
                    {
                        ucBillDetail.Tag = Convert.ToString(kvp.Value);
                    }
                    else if (kvp.Key == "checkinfoid")
                    {
                        ucOncount.Tag = Convert.ToString(kvp.Value);
                    }
                    else
                    {
                        // Any other key names a control, searched for through all nested controls;
                        // a key with no matching control, or with a null value, is skipped.
                        Control[] ctrs = this.Controls.Find(kvp.Key, true);
                        if (ctrs.Length > 0)
                            if (kvp.Value != null)
                            {
                                // The two counts go to the LED read-outs, the bill and item go to
                                // the combo grids' text, and every other key is written as a text
                                // box's input.
                                if (kvp.Key == "uccutcount" || kvp.Key == "uconcount")
                                {
                                    (ctrs[0] as UCLEDNums).Value = Convert.ToString(kvp.Value);
                                }
                                else if (kvp.Key == "ucbillcode" || kvp.Key == "ucitem8")
                                {
                                    (ctrs[0] as UCComboxGrid).txtInput.Text = Convert.ToString(kvp.Value);
                                }
                                else
                                    (ctrs[0] as UCTextBoxEx).InputText = Convert.ToString(kvp.Value);
                            }
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("没有找到这个条码","没有找到这个条码");
            }
        }
        private async void ucBagMachine_SearchClick(object sender, System.EventArgs e)
        {

            Uri uri;
            // A scanned address with a query is reduced to its id parameter, so one ending in
            // ?id=42 looks up 42; plain codes pass through unchanged.
            if (ucBagMachine.InputText.IndexOf("?") > 0 && Uri.TryCreate(ucBagMachine.InputText, UriKind.Absolute, out uri))
            {
                var queryParams = System.Web.HttpUtility.ParseQueryString(uri.Query);
                ucBagMachine.InputText = queryParams["id"];
            }
            await this.barcodeChange(ucBagMachine.InputText);
        }

        private async void ucBagMachine_KeyDown2(object sender, KeyEventArgs e)
        {
            // Only Enter starts the lookup, with the same address handling as the search button.
            if (e.KeyCode== Keys.Return)
            {

                Uri uri;
                if (ucBagMachine.InputText.IndexOf("?") > 0 && Uri.TryCreate(ucBagMachine.InputText, UriKind.Absolute, out uri))
                {
                    var queryParams = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    ucBagMachine.InputText = queryParams["id"];
                }
                await this.barcodeChange(ucBagMachine.InputText);
            }
        }

        private async void ucBtnFinish_BtnClick(object sender, EventArgs e)
        {
            // ucBillDetail.Tag holds the line's id, and a null Tag converts to 0.
            long billDetailid= Convert.ToInt32(ucBillDetail.Tag);
            Result result = await Commons.finishByDetailid(billDetailid);
            // The tip is shown on the UI thread after the back-end call has returned, whatever its
            // result.
            ControlHelper.ThreadRunExt(this, () => ControlHelper.ThreadInvokerControl(this, () =>
            {

                HZH_Controls.Forms.FrmTips.ShowTipsSuccess(this, "本缸完成操作中");

            }), null, this);
            if (result.code == "0")
            {
                // The list is printed only when the 本缸完成打印清单 setting reads 0, and the first bag
                // row's id is passed as the report's 单据ID.
                this.ucRollRemark.Text = "本缸已经完成";
                //打印本缸清单
                if (ini.readIni("TOUCH", "本缸完成打印清单", "").Equals("0"))
                {
                    // An empty list has no row, or only its empty new row, which gives 0.
                    JValue first = bagGrid.Rows.Count > 0 ? bagGrid.Rows[0].Cells[0].Value as JValue : null;
                    int checkid = first == null ? 0 : Convert.ToInt32(first.Value);
                    if (checkid > 0)
                    {
                        printBill("清单", checkid);
                    }
                    else
                    {
                        this.ucRollRemark.Text = "当前缸列表没有数据，不能打印清单";
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(result.msg, "本缸完成出错了");
            }
        }

        private void ucRemark_KeyboardClick(object sender, EventArgs e, string fieldName)
        {

            // The checkbox beside the panel chooses between replacing and appending, and it is
            // brought to the front over the panel.
            this.ucSelPanel.Visible = true;
            selPanelCheck.Visible = true;
            selPanelCheck.BringToFront();
            createSelPanel(fieldName);
        }
        void selPanelBut_Click(object sender, EventArgs e, string fieldName)
        {

            // fieldName names a control in panelMain; the close button passes an empty name, which
            // matches no control, so only the panel is hidden.
            Control c = this.panelMain.Controls[fieldName];
            if (c is UCTextBoxEx)
            {
                // Appending joins with a comma, so 有异味 then 需复检 gives 有异味,需复检; otherwise the
                // preset replaces the text.
                if (selPanelCheck.Checked)
                {
                    ((UCTextBoxEx)c).InputText = ((UCTextBoxEx)c).InputText + "," + ((UCBtnExt)sender).BtnText;
                }
                else
                {
                    ((UCTextBoxEx)c).InputText = ((UCBtnExt)sender).BtnText;
                }

            }
            this.ucSelPanel.Visible = false;
        }
        private void ucPanelBugs_Click(object sender, EventArgs e)
        {
            // Left 0 marks the widened state, so the saved left and width are put back; otherwise
            // they are saved first, which means the panel must never start at the left edge.
            if (this.ucPanelBugs.Left == 0)
            {
                this.ucPanelBugs.Left = ucPanelBugs_left;
                this.ucPanelBugs.Width = ucPanelBugs_width;
            }
            else
            {
                ucPanelBugs_left = this.ucPanelBugs.Left;
                ucPanelBugs_width = this.ucPanelBugs.Width;
                this.ucPanelBugs.Left = 0;
                this.ucPanelBugs.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - 20;


            }
            this.createList();

        }
        private void selPanelcloseBtn_Click(object sender, EventArgs e)
        {
            // The close button reuses selPanelBut_Click with an empty name, which only hides the
            // panel.
            selPanelBut_Click(sender, e, "");
        }
    }
}
