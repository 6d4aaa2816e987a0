/*
 * Lets the user lay out the controls of panelMain and keeps that layout in the ini file. button2
 * writes it as one string of "name=x,y,caption,width|" entries, initPostion reads that string
 * back, and cancelPositonBtn clears it, with the two buttons then restarting the app. A scanned
 * barcode is looked up through Commons, and the returned fields are put into the controls named
 * after their keys. The lookup stores the bill detail id in ucBillDetail.Tag, which the finish
 * button then sends back and which may lead to printing a list. Grid column layouts are saved when
 * the form closes, and a modal loading dialog covers startup.
 */
namespace touch
{
    using HZH_Controls;
    using HZH_Controls.Controls;
    using HZH_Controls.Forms;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows.Forms;
    using touch.tools;

    public partial class Form1 : Fenbao
    {
        private void button2_Click(object sender, EventArgs e)
        {
            // Turning FormDragger off also stops label1_MouseMove from moving labels any further
            // once the layout is saved.
            this.FormDragger.Enabled = false;
            panelMain.Width = 527;
            string result = "";

            string caption = "";
            // Each control adds one entry, such as "label1=10,20,Bag,80|". Types not listed below
            // keep an empty caption and width 0.
            foreach (Control item in panelMain.Controls)
            {
                caption = "";
                int width = 0;
                    if(item is UCTextBoxEx)
                    {
                        caption = ((UCTextBoxEx)item).LabInput;
                    width= item.Width;
                }
                else if (item is Label)
                {
                    caption = item.Text;
                    width = item.Width;
                }
                else if (item is UCComboxGrid)
                {
                    caption = item.Name;
                    width = item.Width;
                }
                else if (item is UCRadioButton)
                {
                    caption = ((UCRadioButton)item).TextValue;
                    width = item.Width;
                }
                else if (item is UCBtnExt)
                {
                    caption = ((UCBtnExt)item).BtnText;
                    width = item.Width;
                }

                // The two layout buttons are left out, so they always stay where the designer puts
                // them.
                if (item.Name != "button2" && item.Name != "cancelPositonBtn")
                    result += item.Name + "="+item.Location.X + "," + item.Location.Y+","+caption+","+width+"|";
            }
            ini.writeIni("TOUCH", "InputPosition-checknet", result);
            // The layout only takes effect through initPostion, so it is applied after a restart.
            if (FrmDialog.ShowDialog(this, "是否确定重启应用？", "重启应用") == DialogResult.OK)
            {
                // Closing first saves what FormClosed saves (the column layouts).
                Close();
                Application.Restart();
            }
        }

    private void initPostion()
        {
            string layout = ini.readIni("InputPosition-checknet");
            foreach (Control item in panelMain.Controls)
            {
                // The control's entry is found by searching for "name=" and reading up to the next
                // "|". An empty layout string (after cancelPositonBtn) matches nothing, so each
                // control keeps its designer place.
                int findIndex = layout.IndexOf(item.Name+"=");
                if (findIndex < 0)
                    continue;
                string rest = layout.Substring(findIndex + (item.Name + "=").Length, layout.Length - (findIndex + (item.Name + "=").Length));
                string entry = rest.Substring(0,rest.IndexOf("|"));
                if (entry.Length > 1)
                {
                    if (entry.IndexOf("=")>0)
                        continue;
                    // For "10,20,Bag,80" the fields are X=10, Y=20, caption "Bag" and width 80.
                    // The width is only read when a fourth field exists.
                    string[] arr = entry.Split(',');
                    if(item is UCTextBoxEx)
                    {
                        ((UCTextBoxEx)item).LabInput = arr[2];
                        if (arr.Length > 3)
                            item.Width = Convert.ToInt32(arr[3]);
                    }
                    else if (item is Label)
                    {
                        item.Text = arr[2];
                    }
                    else if (item is UCComboxGrid)
                    {
                        if (arr.Length>3)
                            item.Width = Convert.ToInt32(arr[3])==0? 429 : Convert.ToInt32(arr[3]);
                    }
                    else if (item is UCRadioButton)
                    {
                        ((UCRadioButton)item).TextValue = arr[2];
                    }
                    // The position is applied to every matched control, including types whose
                    // caption and width are ignored.
                    item.Location = new Point(Convert.ToInt32(arr[0]), Convert.ToInt32(arr[1]));
                }
            }
        }

        private void cancelPositonBtn_Click(object sender, EventArgs e)
        {
            // Writing an empty layout makes initPostion leave every control at its designer
            // position after the restart.
            ini.writeIni("TOUCH", "InputPosition-checknet", "");
            if (FrmDialog.ShowDialog(this, "是否确定重启应用？", "重启应用") == DialogResult.OK)
            {
                // Closing first saves what FormClosed saves (the column layouts).
                Close();
                Application.Restart();
            }
        }

        private void label1_MouseDown(object sender, MouseEventArgs e)
        {
            // Both points are kept, so the move handler can add the mouse's screen offset to the
            // label's start point.
            this.m_lastMPoint = Control.MousePosition;
            this.m_lastPoint = (sender as Label).Location;
        }

        private void label1_MouseMove(object sender, MouseEventArgs e)
        {
            // With the label at (100,50) and the mouse pressed at (400,300) then moved to
            // (410,290), the label goes to (110,40).
            if (e.Button == MouseButtons.Left && FormDragger.Enabled)
            {
                (sender as Label).Location = new Point(this.m_lastPoint.X + Control.MousePosition.X - this.m_lastMPoint.X, this.m_lastPoint.Y + Control.MousePosition.Y - this.m_lastMPoint.Y);
            }
        }

        private void ucKeyBorderNum41_Load(object sender, EventArgs e)
        {
        }

        private void ucBagNumber_TextChanged_1(object sender, EventArgs e)
        {
            // The query runs on every text change, not only when input is finished.
            this.bagQuery();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Each grid's columns are stored as JSON under its own key, so the three layouts
            // survive the restart that the layout buttons start.
            Commons.ini.writeIni("detailColstr", JsonConvert.SerializeObject(this.ucBillDetail.GridColumns));
            Commons.ini.writeIni("itemColstr", JsonConvert.SerializeObject(this.ucItem8.GridColumns));
            Commons.ini.writeIni("billColstr", JsonConvert.SerializeObject(this.ucBillCode.GridColumns));
        }

        private void ucRollRemark_Load(object sender, EventArgs e)
        {

        }

        private void Form1_Load(object sender, EventArgs e)
        {

            // The form fills the primary screen's width and its height less 60 pixels.
            var height = Screen.PrimaryScreen.Bounds.Height - 60;
            var width = Screen.PrimaryScreen.Bounds.Width;
            this.Size = new System.Drawing.Size(width, height);
            m_back_thread = new Thread(() => {
                backThreadFunc();
            });
            m_back_thread.IsBackground = true;
            m_back_thread.Start();

            InitAfterConstructor();
            // The loading dialog's work loops until m_is_loading turns false, so the dialog stays
            // up until the loading flag is cleared.
            frmLoading.BackgroundWorkAction = delegate {
                while (m_is_loading)
                {
                    Thread.Sleep(100);
                }
                m_is_loading = false;
            };
            ThreadPool.QueueUserWorkItem(delegate (object state) {
                FrmTestLoading.checkUpdate();
            });
            // The main form is shown first, and the modal ShowDialog then blocks this handler
            // until the loading dialog closes.
            base.Show();
            frmLoading.ShowDialog();

            Console.WriteLine(tools.Utils.Reverse("23.42"));
        }

        /// <summary>
        /// 获得数据
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task barcodeChange(string text)
        {
            // An empty or non-numeric barcode is no label's id, so it is reported as not found.
            long id;
            // A result code of "0" means the label was found, and its data is a JSON object of
            // field names to values.
            var result = long.TryParse(text, out id) ? await Commons.getCheckFill("99", id) : Result.error(text);
            if (result.code == "0")
            {
                var dic = Commons.DeserializeStringToDictionary<String, object>(Convert.ToString(result.data));
                foreach (var item in dic)
                {
                    Console.WriteLine(item.Key + item.Value?.ToString());
                    // itemid and billdetailid are kept in the Tags of the two grids instead of
                    // being shown, and ucBtnFinish_BtnClick reads the bill detail id back.
                    if (item.Key == "itemid")
                    {
                        this.ucItem8.Tag = Convert.ToString(item.Value);
                        continue;
                    }
                    else if (item.Key == "billdetailid")
                    {
                        this.ucBillDetail.Tag = Convert.ToString(item.Value);
                        continue;
                    }
                    else
                    {
                        // Other keys are control names searched for through all child controls,
                        // and only the first match is filled. Keys with no control or with a null
                        // value are skipped.
                        var ctrs = this.Controls.Find(item.Key, true);
                        if (ctrs.Length > 0)
                        {
                            if (item.Value != null)
                            {
                                // The key picks the control type: LED counters get Value, the two
                                // combo grids get their input text, and any other key is treated
                                // as a UCTextBoxEx.
                                if (item.Key == "uccutcount" || item.Key == "uconcount")
                                {
                                    (ctrs[0] as UCLEDNums).Value = Convert.ToString(item.Value);
                                }
                                else if (item.Key == "ucbillcode" || item.Key == "ucitem8")
                                {
                                    (ctrs[0] as HZH_Controls.Controls.UCComboxGrid).txtInput.Text = Convert.ToString(item.Value);
                                }
                                else
                                {
                                    (ctrs[0] as UCTextBoxEx).InputText = Convert.ToString(item.Value);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("没有找到这个条码", "没有找到这个条码");
            }
        }

        private async void ucBagMachine_SearchClick(object sender, EventArgs e)
        {
            // Both the search click and the Enter key run the same lookup on the bag machine
            // input.
            await barcodeChange(this.ucBagMachine.InputText);
        }

        private async void ucBagMachine_KeyDown2(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                await barcodeChange(this.ucBagMachine.InputText);
            }
        }

        private async void ucBtnFinish_BtnClick(object sender, EventArgs e)
        {
            // The id comes from the Tag that barcodeChange set. A Tag that was never set converts
            // to 0.
            long billDetailid = Convert.ToInt32(this.ucBillDetail.Tag);
            var result = await Commons.finishByDetailid(billDetailid);
            ControlHelper.ThreadRunExt(this, delegate
            {
                ControlHelper.ThreadInvokerControl(this, delegate
                {
                    FrmTips.ShowTipsSuccess(this, "本缸完成操作中");
                });
            }, null, this, true, null, 200);
                if (result.code == "0")
            {
                this.ucRollRemark.Text = "本缸已经完成";
                // The list is printed only when the TOUCH setting for it is exactly "0". Any other
                // or missing value skips printing.
                if(this.ini.readIni("TOUCH", "本缸完成打印清单", "").Equals("0"))
                {
                    // The first cell of the first row is taken as the check id, and an empty grid
                    // (no row, or only its empty new row) gives 0, which stops the print.
                    var first = bagGrid.Rows.Count > 0 ? bagGrid.Rows[0].Cells[0].Value as JValue : null;
                    var checkid = first == null ? 0 : Convert.ToInt32(first.Value);
                    if (checkid>0)
                    {
                        this.printBill("清单", checkid);
                    }
                    else {
                        this.ucRollRemark.Text = "当前缸列表没有数据，不能打印清单";
                    }
                }
            }
            else
            {
                MessageBox.Show(result.msg, "本缸完成出错了");
            }
        }

        private void ucRemark_KeyboardClick(object sender, EventArgs e, String fieldName)
        {
            // Shows the picker for fieldName. The check box brought to the front decides whether a
            // choice is appended or replaces the field's text.
            this.ucSelPanel.Visible = true;
            this.selPanelCheck.Visible = true;
            this.selPanelCheck.BringToFront();
            this.selPanelcloseBtn.BringToFront();
            createSelPanel(fieldName);
        }

        private void selPanelBut_Click(object sender, EventArgs e, String fieldName)
        {
            // The target is looked up by name in panelMain only, and only a UCTextBoxEx is filled.
            // With the box checked, "A" then "B" gives "A,B".
            var c = panelMain.Controls[fieldName];
            if (c is UCTextBoxEx)
            {
                if (selPanelCheck.Checked)
                    ((UCTextBoxEx)c).InputText += ","+((UCBtnExt)sender).BtnText;
                else
                    ((UCTextBoxEx)c).InputText = ((UCBtnExt)sender).BtnText;
            }
            this.ucSelPanel.Visible = false;
        }

        private void ucPanelBugs_Click(object sender, EventArgs e)
        {
            // Left == 0 marks the expanded state. Expanding saves the current left and width, and
            // the next click restores them.
            if (ucPanelBugs.Left == 0)
            {
                ucPanelBugs.Left = ucPanelBugs_left;
                ucPanelBugs.Width = ucPanelBugs_width;
            }
            else
            {
                ucPanelBugs_left = ucPanelBugs.Left;
                ucPanelBugs_width = ucPanelBugs.Width;
                ucPanelBugs.Left = 0;
                ucPanelBugs.Width = Screen.PrimaryScreen.Bounds.Width - 20;
            }
            // The list is rebuilt after each toggle, so it is laid out for the new width.
            createList();
        }

        private void selPanelcloseBtn_Click(object sender, EventArgs e)
        {
            // An empty field name matches no control, so closing only hides the picker.
            selPanelBut_Click(sender, e, "");
        }

        /// <summary>
        /// 释放使用的资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose, before the base form
            // releases its own resources.
            if (disposing && components != null)
            {
                components.Dispose();

            }
            base.Dispose(disposing);
        }

    }
}
