/*
 * Fills the inspection form from a chosen bill and bill line, polls a length counter and a scale
 * through the serial object SP on a 500 ms timer, and decodes their replies into the two LED
 * readouts. The reply format for each device is picked on every tick from ini settings (InputMode,
 * CHENInputMode). The raw number is then scaled by a configured ratio and shown through setLed or
 * setLed2 on the form's thread. Defect buttons add rows to checkDetailGrid1, either at once or
 * after a score is picked on ucKeyBorderNum41. The save-and-print handlers call checkSave, treat
 * ucOncount.Tag as the saved record id, print that record and reset the form for the next piece.
 */
using HZH_Controls;
using HZH_Controls.Controls;
using HZH_Controls.Forms;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using touch.tools;


namespace touch
{
    public partial class Fenbao : FrmWithTitle
    {
        /// <summary>
        /// Runs when a bill is picked, with the chosen Bill as sender. ucBillCode.Tag keeps the
        /// bare bill code, which nextPibuCode later sends to the server. The bill's lines are
        /// loaded and the first one is passed to the detail handler so the form shows its fields. A
        /// bill with no lines leaves the detail fields as they were.
        /// </summary>
        private async void ucBillCode_SelectedChangedEvent(object sender, EventArgs e)
        {
            Bill bill = (Bill)sender;
            ucRollRemark.Text = bill.remark;
            ucBillCode.TextValue = bill.billCode + "/" + bill.companyname;
            ucBillCode.Tag = bill.billCode;
            labBillId.Tag = bill.billid;
            ucItem10.InputText = bill.companyname;
            List<BillDetail> lstSourceGrid = await Commons.getBillDetail(bill.billid);
            // The grid takes a list of object, so the typed list is converted element by element.
            ucBillDetail.GridDataSource = lstSourceGrid.ConvertAll<object>(s => s);
            ucBillDetail.setPanel();
            if (lstSourceGrid.Count > 0) ucBillDetail_SelectedChangedEvent(lstSourceGrid.First(), null);
            ucBtnExt3_BtnClick(null, null);
        }

        /// <summary>
        /// Runs with the chosen BillDetail as sender, and is also called directly with the first
        /// line of a newly picked bill. It copies the line's fields into the inputs. When codeDESC
        /// is 0 it also asks the server for the next piece number. Last, it lays saved values from
        /// getCheckFill over the fields.
        /// </summary>
        private async void ucBillDetail_SelectedChangedEvent(object sender, EventArgs e)
        {
            BillDetail detail = (BillDetail)sender;
            ucBillDetail.Tag = detail.billDetailId;
            ucItem8.TextValue = detail.itemname;
            ucItem8.Tag = detail.itemId;
            ucBillDetail.TextValue = detail.productionColor;
            ucItem9.InputText = detail.productionColor;
            ucProductionSN.InputText = detail.productionSN;
            ucJarno.InputText = detail.productionJarno;
            // An empty jar number falls back to the production serial number; for example, jar ""
            // and SN "A12" show "A12".
            if (detail.productionJarno == "") ucJarno.InputText = detail.productionSN;
            ucItem1.InputText = detail.itemweight;
            ucItem2.InputText = detail.backitem1;
            ucItem7.InputText = detail.itemwidth;
            labMsg.Text = "送检数量:" + detail.incTaxUnitPrice.ToString() + "/" + detail.taxPercent.ToString() + "/" + detail.viewWeight.ToString()  + "/ 备注:" + detail.remark;
            // With codeDESC at 0 the piece number comes from the server for this line. With any
            // other value it is left to the increment in nextPibuCode.
            if (Convert.ToInt32(ini.readIni("codeDESC", "1")) == 0)
            {
                ucCheckCode.InputText = await nextPibuCode();
            }
            Result result = await Commons.getCheckFill("99", detail.billDetailId);
            // The reply is applied only when its code is "0".
            if (result.code == "0")
            {
                // The data is a JSON object whose keys are control names. Each key is looked up
                // across all nested controls, and the first match gets the value as text. A key
                // with no matching control is skipped.
                Dictionary<string, object> dic = Commons.DeserializeStringToDictionary<string, object>(Convert.ToString(result.data));
                foreach (KeyValuePair<string, object> item in dic)
                {
                    var ctrs = Controls.Find(item.Key, true);
                    if (ctrs.Length > 0)
                    {
                        (ctrs[0] as UCTextBoxEx).InputText = Convert.ToString(item.Value);
                    }
                }
            }
            getSumCheck(detail.billDetailId, ucProductionSN.InputText);
        }

        /// <summary>
        /// Handles every defect button. The button caption becomes the defect name, and the current
        /// length reading in ucOncount becomes its position. Under the 4-point standard setting,
        /// any defect other than "产量" opens the score keypad and waits for NumClick. Otherwise the
        /// score is fixed at "0" and the row is added at once.
        /// </summary>
        private void but_Click(object sender, EventArgs e)
        {
            
            checkDetail check = new checkDetail();
            check.bugname = ((UCBtnExt)sender).BtnText;
            check.bugscore = "-1";
            check.bugcount = "1";
            check.bugposition = ucOncount.Value;
            check.checkcode = ucUserCode.InputText;
            check.remark = "";
            if (ini.readIni("USASTANDARD","美标4分制") == "美标4分制" && check.bugname != "产量") {
                ucKeyBorderNum41.bugNum = 1.0M;
                ucKeyBorderNum41.checkDetail = check;
                ucKeyBorderNum41.Visible = true;
            }
            else
            {
                check.bugscore = "0";
                ucKeyBorderNum41.bugNum = 1.0M;
                ucKeyBorderNum41.checkDetail = check;
                // The sender is null, so NumClick keeps the score "0" and the count "1" set above.
                ucKeyBorderNum41_NumClick(null, null); 
            }
        }

        /// <summary>
        /// Adds the pending checkDetail held by the keypad as a new grid row, then hides the
        /// keypad.
        /// </summary>
        private void ucKeyBorderNum41_NumClick(object sender, EventArgs e)
        {
            checkDetail check = (checkDetail)ucKeyBorderNum41.checkDetail;
            if (Convert.ToDouble(check.bugposition) >= 0 || true) {
                // A Label sender replaces the score with its text and the count with its Tag,
                // which must be a string for the cast.
                Label label = sender as Label;
                if (label != null)
                {
                    check.bugscore = label.Text;
                    check.bugcount = (string)label.Tag;
                }
                // Each cell is cloned from its column's template, so the row has one cell per
                // column. Cells 1 and 2 stay empty.
                DataGridViewRow row = new DataGridViewRow();
                foreach (DataGridViewColumn item in checkDetailGrid1.Columns)
                {
                    row.Cells.Add(item.CellTemplate.Clone() as DataGridViewCell);
                }
                row.Cells[0].Value = check.bugname;
                row.Cells[3].Value = check.bugposition;
                row.Cells[4].Value = check.bugcount;
                row.Cells[5].Value = check.bugscore;
                row.Cells[6].Value = check.checkcode;
                row.Cells[7].Value = check.remark;
                // Rows.Add is not allowed on a data-bound DataGridView, so the data source is
                // detached first.
                checkDetailGrid1.DataSource = null;
                checkDetailGrid1.Rows.Add(row);
                // Selects the new last row and scrolls to it so it is visible.
                checkDetailGrid1.CurrentCell = checkDetailGrid1.Rows[checkDetailGrid1.RowCount - 1].Cells[0];
                checkDetailGrid1.FirstDisplayedScrollingRowIndex = checkDetailGrid1.Rows.Count - 1;
                sumcheckDetailGrid1();
            }
            ucKeyBorderNum41.Visible = false;
        }

        /// <summary>
        /// Fetches the next number of kind "缸号" from Commons.nextCode and puts it in the serial
        /// field.
        /// </summary>
        private async void ucProductionSN_newSN(object sender, EventArgs e)
        {
            ucProductionSN.InputText = await Commons.nextCode("缸号");
        }

        /// <summary>
        /// Same as the serial number handler, but for the bag number of kind "包号".
        /// </summary>
        private async void ucBagNumber_newSN(object sender, EventArgs e)
        {
            ucBagNumber.InputText = await Commons.nextCode("包号");
        }

        /// <summary>
        /// Sets the shared timer to tick every 500 ms and attaches the length poll and the scale
        /// poll. Each call adds both handlers again, so a second call makes every tick run each
        /// poll twice. By default, Elapsed handlers run on thread-pool threads, not on the form's
        /// thread.
        /// </summary>
        internal void GetTimerStart()
        {

            //设置间隔时间为500毫秒；   
            timer.Interval = 500;
            timer.Enabled = true;
            //到达时间的时候执行事件；   
            timer.Elapsed += new System.Timers.ElapsedEventHandler(setCommData);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(setChenData);
            //是否执行一次（false）还是一直执行(true)；   
            timer.AutoReset = true;
        }

        private void setCommData(object sender, ElapsedEventArgs e)
        {
            // Every 500 ms tick starts a new thread for the length counter, so a slow serial reply
            // does not hold up the timer thread. A tick that finds the last poll still waiting for
            // its reply is skipped, so no two polls share the port; the reply is decoded on the
            // form's thread.
            Thread thread = new Thread((obj) =>
            {
                if (!Monitor.TryEnter(SP)) return;
                // InputMode is read on every tick, so a settings change takes effect at the next
                // poll. Each mode sends its own fixed request and waits for the reply. Mode "8"
                // has its own request but is decoded like mode "1". A mode with no branch sends
                // nothing and passes an empty reply on.
                string comType = ini.readIni("InputMode", "1");
                String str = "";
                if ("1".Equals(comType))
                {
                    SP.SendDataAsync("01 03 00 00 00 02 C4 0B", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                else if ("4" == comType)
                {
                    SP.SendDataAsync("01 03 00 00 00 05 85 C9", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                else if ("5" == comType)
                {
                    SP.SendDataAsync("01 03 00 05 00 0B 14 0C", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                else if ("6" == comType)
                {
                    SP.SendDataAsync("55 AA 02 00 00 01", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                else if ("7" == comType)
                {
                    SP.SendDataAsync("64 03 00 00 00 02 CD FE", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                else if ("8" == comType)
                {
                    SP.SendDataAsync("01 03 03 F2 00 02 65 BC", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                else if ("0" == comType)
                {
                    // Mode "0" sends an empty request and then reads whatever the device has sent.
                    SP.SendDataAsync("", true);
                    str = SP.Com_DataReceived2(null, null);
                }
                // The port is released before decoding, so the next tick can poll while this reply
                // is being shown.
                Monitor.Exit(SP);
                if (InvokeRequired)
                {
                    BeginInvoke(new ShowDelegate(getCommData), new object[] { str });
                }
                else
                {
                    getCommData(str);
                }
            });
            thread.Start();
           
        }

        /// <summary>
        /// Polls the scale directly on the timer thread, unlike the length poll, and skips the poll
        /// when CHENInputMode is "1". In that case an empty reply is passed on, and getChenData
        /// returns at once.
        /// </summary>
        private void setChenData(object sender, ElapsedEventArgs e)
        {
            string chenComType = ini.readIni("CHENInputMode", "0");
            String str = "";
            if ("1" != chenComType)
            {
                SP.SendChenData("");
                str = SP.chen_DataReceived(null, null);
            }
            getChenData(str);
        }
        
        /// <summary>
        /// 读秤的数据
        /// </summary>
        /// <param name="s"></param>
        private void getChenData(string s)
        {
            // Turns a scale reply into a weight for ucCutCount, with the parser picked by
            // CHENInputMode. An empty reply shows nothing. Modes "0" and "4" ignore replies
            // without their prefix, and a text reply that fails to parse shows 0.
            string comType = ini.readIni("CHENInputMode", "0");
            string format = ini.readIni("dispFormatChen", "0.00");
            double bili1 = Convert.ToDouble(ini.readIni("BiliC", "1"));
            double bili2 = Convert.ToDouble(ini.readIni("BiliD", "1"));
            double num = 0;
            if (s == "") return;
            if ("0".Equals(comType))
            {
                try
                {
                    // Mode "0" example: "wn12.34kg" is cut before "kg" to "wn12.34", and removing
                    // "wn" leaves 12.34. A reply with no "kg" makes Substring throw, and the catch
                    // turns the weight into 0.
                    if (s.StartsWith("wn"))
                    {
                        int textStart = s.IndexOf("kg");
                        s = s.Substring(0, textStart);
                        num = Convert.ToDouble(s.Replace("wn", "").Replace("kg", ""));
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    num = 0;
                }

            }
            else if ("3".Equals(comType))
            {
                try
                {
                    // Mode "3" passes the text through Utils.Reverse and strips the unit markers
                    // before parsing.
                    s = Utils.Reverse(s);
                    num = Convert.ToDouble(s.Replace("wn", "").Replace("kg", ""));
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if ("2".Equals(comType))
            {
                try
                {
                    s = Utils.Reverse(s);
                    // Mode "2" keeps only the text before the first "=" after Utils.Reverse. With
                    // no "=", IndexOf gives -1, Substring throws and the weight becomes 0.
                    s = s.Substring(0, s.IndexOf("="));
                    num = Convert.ToDouble(s.Replace("wn", "").Replace("kg", ""));
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if ("4".Equals(comType))
            {
                try
                {
                    if (s.StartsWith("ST"))
                    {
                        // Mode "4" reads the seven characters from index 7 of a reply that starts
                        // with "ST". A reply shorter than 14 characters throws and shows 0.
                        s = s.Substring(7, 7);
                        num = Convert.ToDouble(s.Replace("wn", "").Replace("kg", ""));
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if ("5".Equals(comType))
            {
                // In mode "5" the reply is a hex string. A frame of six bytes or fewer leaves the
                // weight at 0, and 0 is still shown.
                byte[] bytes = SP.strToHexByte(s);
                if (bytes.Length > 5)
                {
                    byte a1, a2, a3;
                    a3 = bytes[4];
                    a2 = bytes[3];
                    a1 = bytes[2];
                    // Bytes 2–4 carry the weight.
                    num = ParseBCD(a1, a2, a3);
                    // Example: bytes 2–4 of 0x34, 0x12 and 0x01 give 11234, shown as 112.34 before
                    // scaling.
                    num = num / 100;
                } 
            }
            // The ratio BiliC/BiliD scales every mode; for example, 2 and 1 double the reading.
            // The result is formatted with dispFormatChen and written on the form's thread.
            num = num * bili1 / bili2;
            if (ucCutCount.InvokeRequired)
            {
                ucCutCount.Invoke(new ShowDelegate(setLed2), new object[] { num.ToString(format) });
            }
            else
            {
                setLed2(num.ToString(format));
            }
        }
        /// <summary>
        /// Reads three packed-BCD bytes as a six-digit number, with bcd3 as the two highest digits
        /// and bcd1 as the two lowest. Nibbles above 9 are not checked, so 0x1A reads as 20.
        /// </summary>
        static int ParseBCD(byte bcd1, byte bcd2, byte bcd3)
        {
            // 将BCD编码的字节转换为整数
            int number1 = (bcd1 >> 4) * 10 + (bcd1 & 0x0F);
            int number2 = (bcd2 >> 4) * 10 + (bcd2 & 0x0F);
            int number3 = (bcd3 >> 4) * 10 + (bcd3 & 0x0F);

            // 将数字组合成一个整数
            int result = number3 * 10000 + number2 * 100 + number1;

            return result;
        }
        /// <summary>
        /// Polls the scale only when CHENInputMode is "0" and passes the raw reply, or an empty
        /// string otherwise, to getShaoData.
        /// </summary>
        private void setShaoData(object sender, ElapsedEventArgs e)
        {
            string chenComType = ini.readIni("CHENInputMode", "0");
            String str = "";
            if ("0" == chenComType)
            {
                SP.SendChenData("");
                str = SP.chen_DataReceived(null, null);
            }
            getShaoData(str);
        }
       
        /// <summary>
        /// Shows the raw string on ucCutCount without parsing, but only when BarcodeComInputMode is
        /// "0". Other modes change nothing.
        /// </summary>
        private void getShaoData(string s)
        {
            string comType = ini.readIni("BarcodeComInputMode", "0");
            if ("0".Equals(comType))
            {
                if (ucCutCount.InvokeRequired)
                {
                    ucCutCount.Invoke(new ShowDelegate(setLed2), new object[] { s });
                }
                else
                {
                    setLed2(s);
                }
            }
            
        }
        /// <summary>
        /// Turns a length-counter reply into the value shown on ucOncount. Each InputMode decodes
        /// its own frame from the hex text and returns early on a reply it cannot use. Otherwise it
        /// falls through to the common tail, which scales by biliA/biliB, rounds to dispFormat and
        /// shows the value. Modes "4", "5", "6" and "0" also switch labText between yards (码数) and
        /// meters (米数). A mode with no branch leaves num at 0 for the tail.
        /// </summary>
        private void getCommData(string s)
        {
            // The raw reply is kept because mode "0" rewrites s while parsing, and the "-PRINT"
            // check at the end needs the original.
            string reply = s;
            string comType = ini.readIni("InputMode", "1");
            string format = ini.readIni("dispFormat", "0.00");
            double bili1 = Convert.ToDouble(ini.readIni("biliA", "1"));
            double bili2 = Convert.ToDouble(ini.readIni("biliB", "1"));
            double num = 0;
            if ("1".Equals(comType) || "8".Equals(comType))
            {
                byte[] bytes =SP.strToHexByte(s);
                if (bytes.Length > 7) {
                    long a0, a1, a2, a3;
                    a0 = bytes[5];
                    a1 = bytes[6];
                    a2 = bytes[3];
                    a3 = bytes[4];
                    // Example: bytes[3] = 0x01, bytes[4] = 0x2C and bytes[6] = 0x00 give 256 + 44
                    // = 300, which becomes 3.00 after the division. bytes[5] supplies only the
                    // sign.
                    num = 65536 * a1 + 256 * a2 + a3;
                    // A set high bit in bytes[5] marks the reading as negative. The 24-bit value
                    // is then negated as a two's complement: XOR with 0xFFFFFF, add one, and flip
                    // the sign, before the division.
                    if (!(a0 < 128))
                    {
                        num = 0 - (((long)num ^ 16777215L) + 1L);
                    }
                    num = num / 100;
                    // This shows num / 100 right away. The common tail below then replaces the
                    // display with the scaled, rounded num.
                    if (ucOncount.InvokeRequired)
                    {
                        ucOncount.Invoke(new ShowDelegate(setLed), new object[] { Convert.ToString(num / 100) });
                    }
                    else
                    {
                        setLed(Convert.ToString(num / 100));
                    }
                }
            }
            else if ("4" == comType)
            {
                if ("-1" == s) return;
                byte[] bytes = SP.strToHexByte(s);
                // Mode "4" reads a 16-bit count from bytes 3–4 in hundredths; for example, 0x04
                // 0xD2 gives 1234, so 12.34. Byte 12 equal to 2 selects the yard label. A shorter
                // frame leaves num at 0 for the tail.
                if (bytes.Length > 12)
                {
                    long a2 = bytes[3];
                    long a3 = bytes[4];
                    num = 256 * a2 + a3;
                    num = num / 100;
                    a3 = bytes[12];
                    if (a3 == 2)
                    {
                        labText.Text = "码数";
                    }
                    else
                    {
                        labText.Text = "米数";
                    }
                }
            }
            else if ("5" == comType)
            {
                if ("-1" == s) return;
                byte[] frame = SP.strToHexByte(s);
                // okList is shared across timer ticks, so the buffer is only touched under this
                // lock.
                lock(this)
                    frame = bytesSplitAndJoin(frame, 27);
                // Mode "5" needs a whole 27-byte frame. While the buffer is still filling,
                // bytesSplitAndJoin returns nothing and the handler returns without touching the
                // display. Byte 4 equal to 1 reads yards from bytes 21–24, and any other value
                // reads meters from bytes 17–20. The first of the four bytes is the sign byte.
                if (frame.Length > 26) {
                    long a0,a1,a2,a3;
                    long a4 = frame[4];
                    if (a4 == 1)
                    {
                        labText.Text = "码数";
                        a3 = frame[21];
                        a2 = frame[22];
                        a1 = frame[23];
                        a0 = frame[24];
                    }
                    else
                    {
                        labText.Text = "米数";

                        a3 = frame[17];
                        a2 = frame[18];
                        a1 = frame[19];
                        a0 = frame[20];
                    }

                    num = 65536 * a2 + 256 * a1 + a0;
                    if (!(a3 < 128))
                    {
                        num = 0 - (((long)num ^ 16777215L) + 1L);
                    }
                    // The value is in thousandths; for example, bytes 0x00 0x04 0xD2 give 1234, so
                    // 1.234.
                    num = num / 1000;
                }
                else
                {
                   return;
                }
            }
            else if ("6".Equals(comType))  
            { 
                // Replies of "", "-1" and "-2" are dropped without changing the display.
                if ("-1" == s || s=="") return;
                if (s == "-2")
                {
                    return;
                }
                byte[] data = SP.strToHexByte(s);
                if (data.Length > 7)
                {
                    byte[] index = new byte[1];
                    long a0 = 0, a1 = 0, a2 = 0;
                    a2 = data[7];
                    a1 = data[6];
                    a0 = data[5];
                    // Mode "6" takes a 24-bit value from bytes 5–7, most significant byte first.
                    num = 65536 * a0 + 256 * a1 + a2;
                    index[0] = data[4];
                    // Byte 4 is read as its two hex digits. A high digit of 1 means yards. The low
                    // digit sets the divisor: 0 for none, 1 for ten, anything else for a hundred.
                    // Example: 0x12 gives yards and num / 100.
                    string si = BitConverter.ToString(index);
                    if (si.Substring(0, 1) == "1")
                    {
                        labText.Text = "码数";
                    }
                    else
                    {
                        labText.Text = "米数";
                    }
                    if (si.Substring(1, 1) == "0")
                    {
                        num = num / 1;
                    }
                    else if (si.Substring(1, 1) == "1")
                    {
                        num = num / 10;
                    }
                    else
                    {
                        num = num / 100;
                    }
                    
                    // As in mode "1", num / 100 is shown at once and then replaced by the tail.
                    if (ucOncount.InvokeRequired)
                    {
                        ucOncount.Invoke(new ShowDelegate(setLed), new object[] { Convert.ToString(num / 100) });
                    }
                    else
                    {
                        setLed(Convert.ToString(num / 100));
                    }
                }
                
            }
            else if ("7" == comType)
            {
                if ("-1" == s) return;
                byte[] bytes = SP.strToHexByte(s);
                // Mode "7" builds the value from bytes 6, 3 and 4 in falling order of weight, with
                // byte 5 as the sign. For example, 0x00, 0x01 and 0x2C give 300, so 3.00.
                if (bytes.Length > 9)
                {
                    long a0, a1, a2;
                    long a3 = bytes[5];
                    a2 = bytes[6];
                    a1 = bytes[3];
                    a0 = bytes[4];
                    num = 65536 * a2 + 256 * a1 + a0;
                    if (!(a3 < 128))
                    {
                        num = 0 - (((long)num ^ 16777215L) + 1L);
                    }
                    num = num / 100;
                }
            } 
            else if ("0" == comType)
            {
                // Mode "0" is text, and a reply is read only if "M" or "Y" appears after its first
                // character. The number is the text before the first "M", or before "Y" when there
                // is no "M", with "H" and spaces removed. Example: "H 12.50Y" gives 12.5 and the
                // yard label.
                if (s.IndexOf("M") > 0 || s.IndexOf("Y") > 0)
                {
                    try
                    {
                        int index = s.IndexOf("M") == -1 ? s.IndexOf("Y") : s.IndexOf("M");
                        if (s.IndexOf("Y") > 0)
                        {
                            labText.Text = "码数";
                        }
                        else
                        {
                            labText.Text = "米数";
                        }
                        if (index >= 0)
                        {
                            s = s.Substring(0, index);
                            s = s.Replace("H", "");
                            s = s.Replace(" ", "");


                            s = s.Replace("M", "");
                            s = s.Replace("Y", "");
                            num = Convert.ToDouble(s);
                        }
                    }
                    catch (Exception e)
                    {
                        // A parse failure is only written to the console. num stays 0, and the
                        // tail still shows it.
                        Console.WriteLine(e.Message);
                    }
                }
                else
                {
                    return;
                }
            }

            // Example with biliA 3 and biliB 2: a reading of 10 becomes 15 before rounding.
            num = num * bili1 / bili2;
            num = roundToFormat(num, "dispFormat");
            if (ucOncount.InvokeRequired)
            {
                ucOncount.Invoke(new ShowDelegate(setLed), new object[] { num.ToString() });
            }
            else
            {
                setLed(num.ToString());
            }
            // A reply that contains "-PRINT" starts PrintNoConfirm, which saves with checkSave's
            // last argument false and then prints.
            if (reply.Contains("-PRINT"))
            {
                PrintNoConfirm(null, null, false);
            }
            
        }

        /// <summary>
        /// 解决 多组数据带字符流的问题
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private byte[] bytesSplitAndJoin( byte[] bytes, int dataLen)
        {
            // Collects serial bytes in okList until a whole frame of dataLen bytes is buffered. An
            // empty read returns at once and leaves the buffer unchanged.
            if (bytes.Length == 0) return bytes;
            okList = okList.Concat(bytes.ToList()).ToList();
            // Leading bytes are dropped until the buffer starts with 0x01 0x03; a frame that has
            // only begun is kept for the next read. Example: with a buffer of 05 01 03 … (28
            // bytes), one byte is dropped and the frame starts at 01 03.
            for(int i=0;i<okList.Count-1;i++)
            {
                if(okList[0] == (byte)0x01 && okList[1] == (byte)0x03)
                {
                    break;
                }
                okList.RemoveAt(0);
            }
            // Once enough bytes are in, the first dataLen bytes are returned and the whole buffer
            // is cleared, so any bytes past the frame are dropped. Example: a read of 20 bytes
            // gives an empty result; 10 more bytes then give a 27-byte frame, and 3 bytes are
            // dropped. Callers treat an empty array as too short.
            if (okList.Count >= dataLen)
            {
                List<byte> bs = okList.GetRange(0, dataLen);
                okList.Clear();

                return bs.ToArray();
            }
            else
            {
                List<byte> bs = new List<byte>();
                return bs.ToArray();
            }
        }

        /// <summary>
        /// Callers in this file use Invoke to reach the form's thread before calling setLed or
        /// setLed2.
        /// </summary>
        private void setLed(string strshow)
        {
            ucOncount.Value = strshow;
        }
        private void setLed2(string strshow)
        {
            ucCutCount.Value = strshow;
        }
        private void setLed3(string strshow)
        {
            ucBillCode.txtInput.Text = strshow;
        }
        /// <summary>
        /// Zeroes the length counter, but only when clearmabiao is "0". The reset request depends
        /// on InputMode: mode "0" sends the text "SET-C" with the flag false, and modes "1", "4",
        /// "5" and "6" send fixed byte strings with the flag true. Any other mode sends nothing.
        /// </summary>
        void clearzero()
        {
            if (ini.readIni("clearmabiao", "0")=="0") {
                string comType = ini.readIni("InputMode", "1");
                if ("4" == comType)
                {
                    SP.SendDataAsync("01 06 00 02 00 01 E9 CA", true);
                }
                else if ("1" == comType)
                {
                    SP.SendDataAsync("01 05 00 00 FF 00 8C 3A", true);
                }
                else if ("0" == comType)
                {
                    SP.SendDataAsync("SET-C", false);
                } 
                else if ("5" == comType)
                {
                    SP.SendDataAsync("01 10 00 0A 00 02 04 00 00 00 00 73 D0", true);
                }
                else if ("6" == comType)
                {
                    SP.SendDataAsync("55 AA 0A 0B 00 14", true);
                } 
            }
        }
        /// <summary>
        /// Asks the counter to switch units based on the label it shows now: a meters label asks
        /// for yards, and any other label asks for meters. Only modes "4" and "0" send a request.
        /// </summary>
        void M2Y()
        {
            string comType = ini.readIni("InputMode", "1");
            if ("4" == comType)
            {
                if (labText.Text == "米数")
                {
                    SP.SendDataAsync("01 06 00 01 00 02 59 CB", true);
                }
                else
                {
                    SP.SendDataAsync("01 06 00 01 00 01 19 CA", true);
                }
            }
            else if ("0" == comType)
            {
                if (labText.Text == "米数")
                {
                    SP.SendDataAsync("SET-Y", false);
                }
                else
                {
                    SP.SendDataAsync("SET-M", false);
                }
            }
            
        }
        async Task<string> nextPibuCode()
        {
            // When codeDESC is 0, the server gives the next piece number, keyed by the codetype
            // setting plus the bill code in ucBillCode.Tag. "检验单颜色" keys on the bill-line id ("0"
            // when none is set), "面料" keys on the item id, and any other type keys on the
            // production serial number.
            int codeDESC = Convert.ToInt32(ini.readIni("codeDESC", "1"));
            if (codeDESC == 0) {
                string codetype = ini.readIni("codetype", "缸号");
                int pibucode = 1;
                if (codetype == "检验单颜色")
                {
                    pibucode = await Commons.nextPibuCode(codetype, ucBillDetail.Tag == null ? "0" : ucBillDetail.Tag.ToString(),Convert.ToString(ucBillCode.Tag));
                }
                else if (codetype == "面料")
                {
                    pibucode = await Commons.nextPibuCode(codetype, ucItem8.Tag.ToString(), Convert.ToString(ucBillCode.Tag));
                }
                else
                {
                    pibucode = await Commons.nextPibuCode(codetype, ucProductionSN.InputText, Convert.ToString(ucBillCode.Tag));
                }
                return pibucode.ToString(dispFormat);
            }
            // Otherwise codeDESC is a step added to the current piece number; for example, 5 with
            // a step of 1 gives 6, formatted with dispFormat. Text that is not a number makes
            // Convert.ToInt32 throw.
            return (Convert.ToInt32(ucCheckCode.InputText) + codeDESC).ToString(dispFormat); 
        } 
        private async void ucProductionSN_TextChanged(object sender, EventArgs e)
        {
            // When codeDESC is 0, a new serial number can change the server's next piece number,
            // so it is fetched again. The bag list is refreshed in every case.
            int codeDESC = Convert.ToInt32(ini.readIni("codeDESC", "1"));
            if (codeDESC == 0)
            {
                string code = await nextPibuCode();
                // A saved record that is shown (its id in ucOncount.Tag) keeps its own piece number.
                if ("".Equals(ucOncount.Tag) || Convert.ToInt32(ucOncount.Tag) <= 0) ucCheckCode.InputText = code;
            }
            bagQuery();
        }
        async Task clearData()
        {
            // Runs first, while ucCheckCode still holds the finished piece's number, which the
            // codeDESC step adds to.
            ucCheckCode.InputText = await nextPibuCode();
            // The setting "清空确认框米数重量" decides whether the confirm dialog's length and weight and
            // both readouts are zeroed.
            if (ini.readIni("清空确认框米数重量", "是") == "是")
            {
                conform.ucOncount2.InputText = "0";
                conform.ucCutCount2.InputText = "0"; 
                if (ucOncount.InvokeRequired)
                {
                    ucOncount.Invoke(new ShowDelegate(setLed), new object[] { "0.0" });
                }
                else
                {
                    setLed("0.0");
                }
                if (ucCutCount.InvokeRequired)
                {
                    ucOncount.Invoke(new ShowDelegate(setLed2), new object[] { "0.0" });
                }
                else
                {
                    setLed2("0.0");
                }
            }
            // Patch counts are reset only when jiajian is "0", so that another value carries them
            // over to the next piece.
            if (ini.readIni("jiajian", "0") == "0")
            {
                ucPatchCount.InputText = "0";
                conform.ucPatchCount22.Num = Decimal.Zero;
                conform.ucPatchCount33.Num = Decimal.Zero;
            }

            checkDetailGrid1.Rows.Clear();
            // The counter is zeroed only while live polling is on. Viewing a saved record turns
            // the timer off.
            if (timer.Enabled)
            {
                clearzero();
            }
            labBugmsg.Text = "";
            ucRadioButton1.Checked = true;
        }
        /// <summary>
        /// 清除缓存信息，手动添加
        /// </summary>
        void clearAllData()
        {
            // Empties the bill, line and piece fields for a new manual entry. The tags are reset
            // as well: ucBillCode.Tag to "", and ucBillDetail.Tag and ucItem8.Tag to 0;
            // nextPibuCode sends these values on. The piece number restarts at 1, formatted with
            // dispFormat.
            ucBillCode.TextValue = "";
            ucBillDetail.TextValue = "";
            ucBillCode.Tag = "";
            ucBillDetail.Tag = 0;
            ucCheckCode.InputText = 1.ToString(dispFormat);
            if (ucOncount.InvokeRequired)
            {
                ucOncount.Invoke(new ShowDelegate(setLed), new object[] { "0.0" });
            }
            else
            {
                setLed("0.0");
            }
            if (ucCutCount.InvokeRequired)
            {
                ucOncount.Invoke(new ShowDelegate(setLed2), new object[] { "0.0" });
            }
            else
            {
                setLed2("0.0");
            }

            ucPatchCount.InputText = "0";
            ucTextBoxEx7.InputText = "1";
            ucRemark.InputText = "";

            ucItem8.Tag = 0;
              ucProductionSN.InputText = "";
            ucItem1.InputText = "";
            ucItem2.InputText = "";
            ucItem3.InputText = "";
            ucItem4.InputText = "";
            ucItem6.InputText = "";
            ucItem7.InputText = "";
            ucItem8.TextValue = "";
            ucItem9.InputText = "";
            ucItem10.InputText = "";
            ucItem11.InputText = "";

            ucItem12.InputText = "";
            ucItem13.InputText = "";
            ucJarno.InputText = "";
            ucBagNumber.InputText = "";
            ucBagMachine.InputText = "";
            ucBagRemark.InputText = "";
            ucBagweight.InputText = "";
            labBugmsg.Text = "";
            checkDetailGrid1.Rows.Clear();
        }
        private async void ucBtnExt1_BtnClick(object sender, EventArgs e)
        {
            // Saves the piece. On success, ucOncount.Tag is set to 0 to mark that no saved record
            // is on screen.
            bool save = await checkSave(null, null, true);
            if (save)
            {
                ucOncount.Tag = 0;
                // The form is cleared only during live polling, so a saved record opened for
                // viewing stays on screen.
                if (timer.Enabled)
                {
                    await clearData();
                    clearAllData();
                    ucBagMachine.txtInput.Focus();
                }
                bagQuery();
            }
        }

        private void ucBtnExt6_BtnClick(object sender, EventArgs e)
        {
            // The template name is read from the ini section "批发管家" and passed as the sender
            // string to the print handler.
            string templateName = ini.readIni("批发管家", "PrintTemplate-checklist", "订单唛头1");
            ucPrintBtn2_BtnClick(templateName, null);
        }
        private async void ucPrintBtn2_BtnClick(object sender, EventArgs e)
        {
            bool save = await checkSave(null, null, true);
            if (save)
            {
                // Prints only when the save left a record id in ucOncount.Tag. The "" check comes
                // first because Convert.ToInt32 throws on an empty string. The template used is
                // stored as the new default.
                if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag) > 0)
                {
                    printBill((string)sender, Convert.ToInt32(ucOncount.Tag));
                    ini.writeIni("批发管家", "PrintTemplate-checklist", (string)sender);
                }
            }
        }
        private async void button5_Click(object sender, EventArgs e)
        {
            // Opens the selected bag row's record and prints it. Polling is stopped first so live
            // readings do not overwrite the loaded values. The id is taken from the JValue in the
            // first cell.
            if (bagGrid.SelectedRows.Count > 0)
            {
                timer.Enabled = false;
                int checkid = Convert.ToInt32(((JValue)bagGrid.SelectedRows[0].Cells[0].Value).Value);
                ucRollRemark.Text = "查看/修改唛头";
                await showCheckinfo(checkid, 0);
                ucBtnExt4_BtnClick(sender, e);
            }
        }

        private async void button3_Click(object sender, EventArgs e)
        {
            // Same as the bag view, but for the selected row of checkGrid; showCheckinfo receives
            // 1 instead of 0.
            if (checkGrid.SelectedRows.Count > 0)
            {
                timer.Enabled = false;
                int checkid = Convert.ToInt32(((JValue)checkGrid.SelectedRows[0].Cells[0].Value).Value);
                ucRollRemark.Text = "查看/修改唛头";
                await showCheckinfo(checkid, 1);
                ucBtnExt4_BtnClick(sender, e);
            }
        }
        private void ucBtnExt4_BtnClick(object sender, EventArgs e)
        {
            // Uses the last label template saved in the ini, or "条形码" if none is saved.
            string templateName = ini.readIni("批发管家", "PrintTemplate-check", "条形码");
            ucPrintBtn_BtnClick(templateName, null);
        }
        private async void ucPrintBtn_BtnClick(object sender, EventArgs e)
        {
            // The print button and the bag-machine input stay disabled until checkSave returns,
            // which blocks a second print while a save is in progress. Both paths below enable
            // them again.
            ucPrintBtn.Enabled = false;
            ucBagMachine.Enabled = false;
            bool save = await checkSave(null, null, true);
            if (save)
            {
                if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag) > 0)
                {
                    printBill((string)sender, Convert.ToInt32(ucOncount.Tag));
                    ini.writeIni("批发管家", "PrintTemplate-check", (string)sender);
                }
                // The record tag is reset even when nothing was printed, so the next save starts a
                // new record.
                ucOncount.Tag = 0;
                ucPrintBtn.Enabled = true;
                ucBagMachine.Enabled = true;
                if (timer.Enabled)
                {
                    await clearData();
                    clearAllData();
                    ucBagMachine.txtInput.Clear();
                    ucBagMachine.txtInput.Focus();
                }
                bagQuery();
            }
            else
            {
                ucBagMachine.Enabled = true;
                ucPrintBtn.Enabled = true;
            }
        }
        private async void PrintNoConfirm(object sender, EventArgs e,bool confirm=true)
        {
            // Used by the "-PRINT" reply. It prints with the stored label template, then clears
            // only the piece data through clearData, keeping the bill and line fields for the next
            // piece.
            bool save = await checkSave(null, null, false);
            if (save)
            {
                if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag) > 0)
                {
                    printBill(ini.readIni("批发管家", "PrintTemplate-check","条形码"), Convert.ToInt32(ucOncount.Tag));
                }
                ucOncount.Tag = 0;
                if (timer.Enabled)
                {
                    await clearData();
                }
                bagQuery();
            }
        }

    }
}
