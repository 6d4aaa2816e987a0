/*
 * Runs the roll record on the main form. checkSave gathers every field and the defect rows, lets
 * the confirm dialog adjust the counts, derives the saved counts and grade, and uploads them,
 * keeping the returned id in ucOncount.Tag. That Tag holds the current record: 0 means a new roll,
 * and a positive id means the roll was loaded by showCheckinfo or saved by checkSave; the paging,
 * delete and save handlers all read it. sumcheckDetailGrid1 totals the defect grid and, when
 * autoGrade is on, sets the grade radios from the score per area. The remaining handlers query and
 * delete records in the bag and search lists, print reports and download print templates.
 */
using HZH_Controls.Forms;
using HZH_Controls;
using HZH_Controls.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using touch.tools;

namespace touch
{
    public partial class Fenbao : HZH_Controls.Forms.FrmWithTitle
    {

        /// <summary>
        /// Returns false only when neither a colour line nor an item is chosen or the confirm
        /// dialog is cancelled; a failed upload still returns true and is reported in ucRollRemark.
        /// </summary>
        private async Task< bool> checkSave(object sender, EventArgs e, bool confirm = true)
        {
            var check = new checkInfo();
            check.codetype = ini.readIni("codetype", "");
            // ucOncount.Tag holds the current record's id, which is 0 or null for a new roll.
            check.id = Convert.ToInt32(ucOncount.Tag);
            check.billCode = Convert.ToString(ucBillCode.Tag);
            // The bill code comes from the Tag set by a lookup, or failing that from the combo's
            // text, and is never left null.
            if ("" == check.billCode|| check.billCode==null)
                check.billCode = Convert.ToString(ucBillCode.TextValue);

            if (check.billCode == null)
                check.billCode = "";
            check.billDetailid = Convert.ToInt32(ucBillDetail.Tag);
            check.batchid = ucCutCount.Tag == null ? 0 : Convert.ToInt32(ucCutCount.Tag);
            check.checkCode = ucCheckCode.InputText;
            check.oncount = Convert.ToDouble(ucOncount.Value);
            check.cutcount = Convert.ToDouble(ucCutCount.Value);

            // An empty patch field counts as 0.
            check.patchcount = Convert.ToDouble(ucPatchCount.InputText == "" ? "0" : ucPatchCount.InputText);
            // checkcount is 0.9144 while labText reads 码数, and 1 otherwise.
            check.checkcount = (labText.Text == "码数" ? 0.9144 : 1);
            check.machineid = ini.readIni("menchineId","%");
            check.checkusercode = ucUserCode.InputText;
            check.remark = ucRemark.InputText;
            check.itemid = Convert.ToInt32(ucItem8.Tag);
            check.taskNo = ucProductionSN.InputText;
            check.item1 = ucItem1.InputText;
            check.item2 = ucItem2.InputText;
            check.item3 = ucItem3.InputText;
            check.item4 = ucItem4.InputText;

            check.item6 = ucItem6.InputText;
            check.item7 = ucItem7.InputText;
            check.item8 = ucItem8.TextValue;
            check.item9 = ucItem9.InputText;
            check.item10 = ucItem10.InputText;
            check.item11 = ucItem11.InputText;
            check.item12 = ucItem12.InputText;
            check.item13 = ucItem13.InputText;
            check.bagnumber = ucBagNumber.InputText;
            check.bagmachine = ucBagMachine.InputText;
            check.bagremark = ucBagRemark.InputText;
            check.bagweight = ucBagweight.InputText;
            check.jarno = ucJarno.InputText;
            // With neither a colour line nor an item there is nothing to attach the roll to, so
            // nothing is saved.
            if (check.billDetailid == 0 && check.itemid == 0) {

                ucRollRemark.Text = "没有选择颜色或品种";
                return false;
            }

            // Unless ucKeep is checked, the dialog starts from the current read-outs rather than
            // from its last values.
            if (!conform.ucKeep.Checked)
            {
                conform.ucCutCount2.InputText = ucCutCount.Value;
               conform.ucOncount2.InputText = ucOncount.Value;
                conform.ucCutCount2_TextChanged(null, null);
            }
            var xishu= touch.tools.Utils.toDouble( ucTextBoxEx7.InputText );
             // An empty or zero coefficient is treated as 1, so the count is not multiplied away.
             xishu =(xishu == 0 ? 1 : xishu);

            check.xishu = xishu;

            if (confirm)
            {
                conform.width = ucItem6.InputText;
                if (conform.ShowDialog(this) == DialogResult.OK)
                {
                    ucOncount.Value = Convert.ToString(Convert.ToDouble(conform.ucOncount2.InputText));
                    ucCutCount.Value = conform.ucCutCount2.InputText;
                    ucPatchCount.InputText = conform.ucPatchCount22.Num.ToString();
                    printNum = conform.ucPrintNum.Num;
                    // The saved count is the reading less the patch, times the coefficient,
                    // rounded by dispFormat: 61.5 less 1.5 times 1 gives 60. The weight subtracts
                    // its own patch and is rounded by dispFormatChen.
                    check.oncount = (touch.tools.Utils.toDouble(ucOncount.Value) - touch.tools.Utils.toDouble(ucPatchCount.InputText)) * xishu;
                    check.oncount = roundToFormat(check.oncount, "dispFormat");
                    check.cutcount = (touch.tools.Utils.toDouble(ucCutCount.Value) - touch.tools.Utils.toDouble(conform.ucPatchCount33.Num.ToString()));
                    check.cutcount = roundToFormat(check.cutcount, "dispFormatChen");
                    check.patchcount = touch.tools.Utils.toDouble(ucPatchCount.InputText);
                    check.patchcount2 = touch.tools.Utils.toDouble(conform.ucPatchCount33.Num.ToString());

                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Without the dialog the count is saved as the dialog saves it: less the patch, by
                // the coefficient, so that showing it again (count plus patch) gives the reading.
                check.oncount = roundToFormat((check.oncount - check.patchcount) * xishu, "dispFormat");
            }
            // Re-summing before getGrade makes the grade match the rows as they are now when
            // autoGrade is on.
            sumcheckDetailGrid1();
                check.grade = getGrade();
            var ls = new List<checkDetail>();
            checkDetailGrid1.FirstDisplayedScrollingRowIndex = checkDetailGrid1.Rows.Count - 1;
            foreach (DataGridViewRow row in checkDetailGrid1.Rows)
            {
                var detail = new checkDetail();
                detail.bugname = Convert.ToString(row.Cells[0].Value);
                detail.bugposition = Convert.ToString(row.Cells[3].Value);
                detail.bugcount = Convert.ToString(row.Cells[4].Value);
                detail.bugscore = Convert.ToString(row.Cells[5].Value);
                detail.checkcode = Convert.ToString(row.Cells[6].Value);
                detail.remark = Convert.ToString(row.Cells[7].Value);
                // Rows with no defect name, such as the grid's new row, are not uploaded.
                if(!"".Equals( detail.bugname ))
                {
                    ls.Add(detail);
                }
            }
            ControlHelper.ThreadRunExt(this, () =>
            {
                ControlHelper.ThreadInvokerControl(this, () =>
                {
                    HZH_Controls.Forms.FrmTips.ShowTipsSuccess(this, "上传数据中" );
                });
            }, null, this,true,null,200);

            var r= await Commons.saveCheck(check,ls);
            if (r.code == "0") {
                
                // ucBtnFinish.Tag takes the id that was current before the save and ucOncount.Tag
                // takes the id the back-end returns, so a later save sends that id again.
                this.ucBtnFinish.Tag = ucOncount.Tag;
                ucOncount.Tag = r.data;
                this.ucRollRemark.Text = "新增成功,接着保存[" + r.data + "]上一卷（卷号:"
                    + check.checkCode + ";数量:"+ check.oncount+";重量:"
                    + check.cutcount+")";
                // The line's totals are appended to the message, and the bag list reloads to show
                // the new roll.
                getSumCheck(check.billDetailid, check.taskNo);
                ucBagNumber_TextChanged_1(null, null);
            }
            else
            {
                Commons.WriteLog(r.msg);
                // A failed upload resets the id to 0.
                ucOncount.Tag = 0;
                this.ucRollRemark.Text = "发生错误" + r.msg;
            }
            // The timer is turned back on after every upload, whatever the result.
            timer.Enabled = true;
            return true;
        }
        private double roundToFormat(double t,string pDispFormat= "dispFormat")
        {
            var str = ini.readIni(pDispFormat, "0.00");
            // The number of decimal places is the format's length less 2, never below 0: 0.00
            // gives 2 and 00 gives 0.
            int adds = str.Length - 2;
            adds = (adds<0?0: adds);
            sbyte xiaoshudian =(sbyte)(adds);
          
            // round 1 rounds up, 3 rounds down, and any other value uses RoundEx; with two places
            // 1.231 rounds up to 1.24, 1.239 rounds down to 1.23, and 1.235 gives 1.24.
            var roundType = ini.readIni("round","2");
            if (roundType =="1")
            {
                return Convert.ToDouble(Utils.RoundUp(t.ToDecimal(), xiaoshudian));
            }
            else if (roundType == "3")
            {
                return Convert.ToDouble(Utils.RoundDown(t.ToDecimal(), xiaoshudian));
            }
            return Convert.ToDouble(Utils.RoundEx(t.ToDecimal(), xiaoshudian));
         }

        private async void getSumCheck(long billDetailid,string taskNo)
        {
           // Runs after checkSave has set its message and appends sum.checkcount/sum.count for the
           // line and task.
           var r= await Commons.querySumCheck(billDetailid, taskNo);
            if (r.code == "0")
            {
                var sum =  JsonConvert.DeserializeObject<checkSum>(JsonConvert.SerializeObject(r.data));
                ucRollRemark.Text += " 汇总(" + sum.checkcount + "/" + sum.count + ")";
            }
        }
        private string getGrade()
        {
            // The radios are read from the third one back: a checked third wins, then the second,
            // and the first is the default.
            if (ucRadioButton3.Checked)
            {
                return ucRadioButton3.TextValue;
            }
            else if (ucRadioButton2.Checked)
            {
                return ucRadioButton2.TextValue;
            }

            return ucRadioButton1.TextValue;
        }
        private void setGrade(string s)
        {
            // A text that matches neither the third nor the second radio checks the first.
            if (ucRadioButton3.TextValue == s)
            {
                ucRadioButton3.Checked = true;
            }
            else if (ucRadioButton2.TextValue == s)
            {
                ucRadioButton2.Checked = true;
            }
            else
            {
                ucRadioButton1.Checked = true;
            }
        }
        private void ucUserCode_SearchClick(object sender, EventArgs e)
        {
            // A throwaway button labelled 产量 lets but_Click treat the search as if that defect
            // button had been pressed.
            UCBtnImg bt = new UCBtnImg();
            bt.BtnText = "产量";
            but_Click(bt, e);

        }


       

     

        private void button1_Click(object sender, EventArgs e)
        {
            // All selected rows are removed first and the totals are then recomputed once.
            foreach (DataGridViewRow row in checkDetailGrid1.SelectedRows)
            {
                checkDetailGrid1.Rows.Remove(row);
            }
            sumcheckDetailGrid1();
        }

        private void butLianxu_Click(object sender, EventArgs e)
        {
            // 获取选中的疵点行
            if (checkDetailGrid1.SelectedRows.Count == 0)
            {
                ucRollRemark.Text = "请先选择要设置连续疵点的行";
                return;
            }

            // 获取选中的疵点信息
            DataGridViewRow selectedRow = checkDetailGrid1.SelectedRows[0];
            double currentMeter = Convert.ToDouble(ucOncount.Value);

            var dicInput = new Dictionary<string, TextInputType>();
            dicInput.Add("txt_Meter", TextInputType.Number);
            var dicDefval = new Dictionary<string, string>();
            dicDefval.Add("当前米数", System.Convert.ToString(currentMeter));

            FrmInputs inputs = new FrmInputs("输入当前米数", new string[] { "当前米数" }, dicInput, null, null, null, dicDefval);
            inputs.BackColor = Color.Red;
            // Only the first selected row is extended; Cancel or a meter of 0 leaves it as it was.
            if (inputs.ShowDialog() != DialogResult.OK)
                return;
            currentMeter = Convert.ToDouble(inputs.Values[0]);
            if (currentMeter == 0)
                return;

            // 获取选中行的疵点名称和位置
            string bugName = Convert.ToString(selectedRow.Cells[0].Value);
            string startPosition = Convert.ToString(selectedRow.Cells[3].Value);

            if (string.IsNullOrEmpty(startPosition))
            {
                ucRollRemark.Text = "疵点位置不能为空";
                return;
            }

            double startMeter = Convert.ToDouble(startPosition);
            // Both ends count, rounded by Convert.ToInt32: a defect at 10 with the counter at 14
            // gives 14-10+1 = 5, and a counter before the start gives 0 or less, which is refused.
            int count = Convert.ToInt32(currentMeter - startMeter) + 1;
            if (count <= 0)
            {
                ucRollRemark.Text = "计算出的连续疵点数量无效";
                return;
            }

            // 更新数量
            selectedRow.Cells[4].Value = count.ToString();
            string remark = string.Format("从{0}米到{1}米是疵点[{2}]", startMeter, currentMeter, bugName);
            // The remark records the span, for example 从10米到14米是疵点[破洞].
            selectedRow.Cells[7].Value = remark;
            // 重新计算总扣分和疵点数
            sumcheckDetailGrid1();

            ucRollRemark.Text = string.Format("已设置连续疵点[{0}]：从{1}米到{2}米，数量{3}",
                bugName, startMeter, currentMeter, count);
        }

        private void checkDetailGrid1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Every cell edit re-sums, which keeps the totals and the grade in step with the grid.
            sumcheckDetailGrid1();
        }
        private void sumcheckDetailGrid1()
        {
            double sum = 0;
            int count = 0;
            // Column 5 holds the score and column 4 the count; empty cells convert to 0, so the
            // new row adds nothing.
            foreach (DataGridViewRow row in checkDetailGrid1.Rows)
            {
                // 处理可能的已装箱值和未装箱值  
                var scoreValue = row.Cells[5].Value;
                var countValue = row.Cells[4].Value;

                // 检查是否需要转换Json.NET值  
                if (scoreValue is Newtonsoft.Json.Linq.JValue)
                {
                    // When the score cell holds a JValue its inner value is used, and the count
                    // cell is then taken to hold a JValue as well.
                    scoreValue = ((Newtonsoft.Json.Linq.JValue)scoreValue).Value;
                    countValue = ((Newtonsoft.Json.Linq.JValue)countValue).Value;
                }

                // 现在我们有原始值来转换和累加  
                sum += Convert.ToDouble(scoreValue);
                count += Convert.ToInt32(countValue);
            }
            labBugmsg.Text = "合计:疵点数:" + Convert.ToString(count) + " 扣分:" + Convert.ToString(sum);
            // Grading runs only when str2bool of the autoGrade setting is true; otherwise the
            // radios keep the grade they have.
            if (str2bool(Commons.ini.readIni("autoGrade")))
            {
                // The 分数公式 setting is a formula in which [扣分], [门幅] and [米数] are replaced by text
                // and then evaluated by Utils.Eval; the default is 3600 times the points over
                // width times metres.
                var gonshi = Commons.ini.readIni("分数公式", "3600*[扣分]/([门幅]*[米数])");
               var width = touch.tools.Utils.toDecimal(ucItem6.InputText);
                // A zero width or length is read as 1, so the default formula never divides by
                // zero.
                width =( width==decimal.Zero?decimal.One:width);

                var itemcount = touch.tools.Utils.toDecimal(ucOncount.Value);
                itemcount = (itemcount == decimal.Zero ? decimal.One : itemcount);
                gonshi = gonshi.Replace("[扣分]",Convert.ToString(sum))
                    .Replace("[门幅]", width+"")
                    .Replace("[米数]", itemcount+"");
                // For example, 4 points, width 150 and 10 metres give 3600*4/(150*10) = 9.6, which
                // is shown rounded up to one place.
                sum = Convert.ToDouble( touch.tools.Utils.Eval(gonshi));
                labBugmsg.Text += " 百m2扣分:" + Convert.ToString(Utils.RoundUp(Convert.ToDecimal (sum),1));
                // The unrounded score is compared: above the C品分数 limit (17.2 by default) checks
                // the third radio, above B品分数 (12.5) the second, and anything else the first, so
                // 19.2, 14.4 and 7.2 land on the third, second and first.
                if (sum > Convert.ToDouble(Commons.ini.readIni("C品分数", "17.2")))
                {
                    ucRadioButton3.Checked = true;
                }
                else if (sum > Convert.ToDouble(Commons.ini.readIni("B品分数", "12.5")))
                {
                    ucRadioButton2.Checked = true;
                }
                else
                {
                    ucRadioButton1.Checked = true;
                }
            }

        }

        private void labText_Click(object sender, EventArgs e)
        {
            M2Y();
        }

        private   void ucBtnClear_BtnClick(object sender, EventArgs e)
        {
             // Clearing starts a new roll: the id becomes 0, the timer runs, the fields are
             // emptied, and the cursor goes to the scan field ready for the next code.
             clearzero();
            timer.Enabled = true;
            ucOncount.Tag = 0;
            this.ucRollRemark.Text = "新增";
            clearAllData();
            ucBagMachine.txtInput.Clear();
            ucBagMachine.txtInput.Focus();
        }

        private async void ucBtnUp_BtnClick(object sender, EventArgs e)
        {
            var machineId = ini.readIni("menchineId", "%");
            Result r;
            // 上卷 asks getUpCheck with true and the other paging button asks with false, passing
            // the current id, or 0 when there is none.
            if (((UCBtnExt)sender).BtnText == "上卷") {
                if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag) > 0)
                {
                   r=await Commons.getUpCheck(true, Convert.ToInt32(ucOncount.Tag), machineId, (string)ucBillCode.Tag);
                }
                else
                {
                    r = await Commons.getUpCheck(true, 0,machineId, (string)ucBillCode.Tag);
                }
            }
            else
            {
                // 换卷 makes no query: it resets to a new roll and clears the data.
                if (((UCBtnExt)sender).BtnText == "换卷")
                {
                    this.ucOncount.Tag = 0;
                    timer.Enabled = true;
                    if (timer.Enabled)
                    {
                        await clearData();
                    }
                    ucRollRemark.Text = "新增";
                    return;
                }
                if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag) > 0)
                {
                    r=await Commons.getUpCheck(false, Convert.ToInt32(ucOncount.Tag), machineId, (string)ucBillCode.Tag);
                }
                else
                {
                    r = await Commons.getUpCheck(false, 0, machineId, (string)ucBillCode.Tag);
                }
            }
            

                if (r.code == "0")
                {
                // If a record was shown and the reply is 0, the form goes back to a new roll;
                // otherwise the timer stops so the loaded read-outs stay, and record r.data is
                // shown.
                if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag)>0
                    &&Convert.ToInt32(r.data) ==0)
                {
                    timer.Enabled = true;
                    this.ucOncount.Tag = 0;
                    await clearData();
                    ucRollRemark.Text = "新增";
                }
                else
                {
                    timer.Enabled = false;
                    showCheckinfo(Convert.ToInt32(r.data));
                    ucRollRemark.Text = "查看/修改唛头";
                }
                }
                else
                {
                ucRollRemark.Text = "没有了，点点其他的吧";
             }
           
           
        }

        private async void ucBtnExt2_BtnClick(object sender, EventArgs e)
        {
            // Only a saved record, one with a positive id in ucOncount.Tag, can be deleted, and
            // the id is cleared whether or not the delete succeeds.
            if (!"".Equals(ucOncount.Tag) && Convert.ToInt32(ucOncount.Tag) > 0)
            {
                var r = await Commons.delCheck(Convert.ToInt32(ucOncount.Tag));
                if (r.code == "0") {
                    this.ucOncount.Tag = 0;
                    this.ucRollRemark.Text = "删除成功";
                    clearAllData();
                }
                else
                {
                    this.ucOncount.Tag = 0;
                    this.ucRollRemark.Text = "发生错误"+r.msg;
                }
            }
            else
            {
                this.ucRollRemark.Text = "没有标签的ID";
            }
        }
        public void printBill(string  reportname,int id)
        {
            // Templates are .grf files under 打印\唛头 in the current directory, named after the
            // report; 单据ID is the id that the report's query uses.
            Report.LoadFromFile(Environment.CurrentDirectory + "\\打印\\唛头\\" +reportname + ".grf");
            Report.Parameters["单据ID"].AsString =Convert.ToString( id);
            // With prview checked the report is previewed; otherwise it prints printNum copies, as
            // set by the confirm dialog in checkSave.
            if (prview.Checked)
            {
               Report.PrintPreview(true);   

            }
            else
            {
                Report.Printer.Copies = Convert.ToInt32(printNum);
                Report.Print(false);
            }
          
           
        }
        private void ReportFetchRecord()
        {
            // The detail query's :单据ID placeholder is replaced by the parameter's text before
            // getResult2 runs the query.
            string sqltext = Report.DetailGrid.Recordset.QuerySQL;
           sqltext=  sqltext.Replace(":单据ID", Report.Parameters["单据ID"].AsString);
            var r = Commons.getResult2(sqltext);
            if (r.code == "0")
            {
                // A single object fills one record; otherwise the data is taken as an array and
                // each object fills a record.
                if (r.data is Newtonsoft.Json.Linq.JObject)
                {
                    var record = (Newtonsoft.Json.Linq.JObject)r.data;
                    Commons.FillRecordToReport(Report, record);
                }
                else
                {
                    
                    Newtonsoft.Json.Linq.JArray objs =  (Newtonsoft.Json.Linq.JArray)r.data;
                    foreach (Newtonsoft.Json.Linq.JObject o in objs)
                    { 
                        Commons.FillRecordToReport(Report, o);
                    }
                }
            }
        }
        protected async void bagQuery()
        {
            // The bag list is filtered by bill, bag number, task and machine, with % as the
            // machine default.
            var result = await Commons.queryCheckbyBag(Convert.ToString(ucBillCode.Tag),ucBagNumber.InputText,ucProductionSN.InputText,"","", ini.readIni("menchineId", "%"));
            if (result.code == "0")
            {
                bagGrid.DataSource = result.data;
                double sumCount = 0;
                double sumCount2 = 0;
              
                    foreach (DataGridViewRow row in bagGrid.Rows)
                {
                    // Columns 2 and 3 hold the two quantities summed for the footer; rows with an
                    // empty column 2, such as the new row, are skipped.
                    if (row.Cells[2].Value != null)
                    {
                        sumCount += Convert.ToDouble(((Newtonsoft.Json.Linq.JValue)row.Cells[2].Value).Value);
                        sumCount2 += Convert.ToDouble(((Newtonsoft.Json.Linq.JValue)row.Cells[3].Value).Value);
                    }
                }
                
                    // The count leaves out the grid's new row: three records give four rows and a
                    // count of 3.
                    labBag.Text = "合计：" + Convert.ToString(bagGrid.Rows.Count - 1) + "/" + sumCount + "/" + sumCount2;
                 
            }
            else
            {
                Commons.WriteLog("bagQuery==>" + result.msg);
            }
        }

        private void bagGrid_DoubleClick(object sender, EventArgs e)
        {
            if (bagGrid.SelectedRows.Count > 0)
            {

                Console.WriteLine(bagGrid.CurrentRow.Cells[0]);
                {
                    // The timer stops before the record is loaded so the read-outs keep the loaded
                    // values; the id is the JValue in the first column.
                    timer.Enabled = false;
                    showCheckinfo(Convert.ToInt32(((Newtonsoft.Json.Linq.JValue)bagGrid.SelectedRows[0].Cells[0].Value).Value));
                    ucRollRemark.Text = "查看/修改唛头";
                }
            }
        }

        private async void butBag_Click(object sender, EventArgs e)
        {
            if (bagGrid.SelectedRows.Count > 0)
            {
               if( FrmDialog.ShowDialog(this, "是否确定要删除唛头？","删除唛头",true,true,false,true
                    )== DialogResult.OK)
                {
                    // A row leaves the list only when the back-end has deleted its record.
                    string msg = "删除成功";
                    // Rows are deleted one call at a time, and the message shows the last error if
                    // any delete failed, or success otherwise.
                    foreach (DataGridViewRow row in bagGrid.SelectedRows)
                    {
                        if (row.IsNewRow == false)
                        {
                            Console.WriteLine(row);
                            var r = await Commons.delCheck(Convert.ToInt32(((Newtonsoft.Json.Linq.JValue)row.Cells[0].Value).Value));
                            if (r.code == "0")
                                bagGrid.Rows.Remove(row);
                            else
                                msg = "发生错误" + r.msg;
                           
                        }
                            


                    }
                    ucRollRemark.Text = msg;
                } 
              
            }
            
        } 


        private async void butQuery_Click(object sender, EventArgs e)
        {
           // Dates are sent as yyyy-MM-dd and the machine defaults to %; the footer sums column 4
           // and counts the rows less the new row.
           var result= await Commons.queryCheck(queBillcode.InputText, queJarno.InputText, queId.InputText, queItemname.InputText, bDate.Value.ToString("yyyy-MM-dd"), eDate.Value.ToString("yyyy-MM-dd"),ini.readIni("menchineId", "%"));
            if (result.code == "0")
            {
                checkGrid.DataSource = result.data;
                double sumCount = 0;
                foreach (DataGridViewRow row in checkGrid.Rows)
                {
                    if (row.Cells[4].Value != null)
                    {
                        sumCount += Convert.ToDouble(((Newtonsoft.Json.Linq.JValue)row.Cells[4].Value).Value);
                    }
                }
                labSum.Text = "合计：" + sumCount + "/" + Convert.ToString(checkGrid.Rows.Count - 1);
            }

            
        }

        private void initPanel2()
        {
            checkGrid.AutoGenerateColumns = false;
            bDate.Value = DateTime.Now;
            eDate.Value = DateTime.Now;
        }

        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
            if(((TabControl)sender).SelectedTab.Text == "标签查询")
            {
                
            }
        }

        private void checkGrid_DoubleClick(object sender, EventArgs e)
        {
            if (checkGrid.SelectedRows.Count > 0)
            {
               
                Console.WriteLine(checkGrid.Columns[0].Name);
                {
                    timer.Enabled = false;
                   showCheckinfo(Convert.ToInt32(((Newtonsoft.Json.Linq.JValue)checkGrid.SelectedRows[0].Cells[0].Value).Value));
                    ucRollRemark.Text = "查看/修改唛头";
                }
            }
        }

        private async void butDelete_Click(object sender, EventArgs e)
        {
            if (checkGrid.SelectedRows.Count > 0)
            {
                // The flow matches the bag list: each selected row is removed only after its
                // delete succeeds.
                if (FrmDialog.ShowDialog(this, "是否确定要批量删除唛头？", "批量删除唛头", true, true, false, true
                     ) == DialogResult.OK)
                {
                    string msg = "删除成功";
                    foreach (DataGridViewRow row in checkGrid.SelectedRows)
                    {
                        if (row.IsNewRow == false)
                        {
                            Console.WriteLine(row);
                            var r = await Commons.delCheck(Convert.ToInt32(((Newtonsoft.Json.Linq.JValue)row.Cells[0].Value).Value));
                            if (r.code == "0")
                                checkGrid.Rows.Remove(row);
                            else
                                msg = "发生错误" + r.msg;

                        }
                    }
                    ucRollRemark.Text = msg;
                }

            }
        }

        private async Task showCheckinfo(int checkid,int tabIndex = 0)
        {
            // The record and its defect rows are fetched by two separate calls; if the first fails
            // the fields stay as they were, but the rows are still replaced when the second
            // succeeds.
            var r= await Commons.getCheck(Convert.ToString(checkid));
            if (r.code == "0")
            {
                var check =JsonConvert.DeserializeObject<checkInfo>(JsonConvert.SerializeObject(r.data));
                ucOncount.Tag = check.id;
                ucBillCode.Tag = check.billCode;
                ucBillDetail.Tag = check.billDetailid;
                ucCheckCode.InputText = check.checkCode;
                ucCutCount.Tag = check.batchid;
                // The read-outs show the saved counts with the patches added back, the reverse of
                // the subtraction in checkSave, and the patches are also put into the confirm
                // dialog.
                ucOncount.Value = Convert.ToString(check.oncount + check.patchcount);
                ucCutCount.Value = Convert.ToString(check.cutcount + check.patchcount2);
                conform.ucPatchCount22.Num = Convert.ToDecimal(check.patchcount);
                conform.ucPatchCount33.Num = Convert.ToDecimal(check.patchcount2);
                ucPatchCount.InputText = Convert.ToString(check.patchcount);

                setGrade(check.grade);
                ucUserCode.InputText = check.checkusercode;
                ucRemark.InputText = check.remark;
                ucItem8.Tag = check.itemid;
                ucProductionSN.InputText = check.taskNo;
                ucItem1.InputText = check.item1;
                ucItem2.InputText = check.item2;
                ucItem3.InputText = check.item3;
                ucItem4.InputText = check.item4;

                ucItem6.InputText = check.item6;
                ucItem7.InputText = check.item7;
                ucItem8.TextValue = check.item8;
                ucItem9.InputText = check.item9;
                ucItem10.InputText = check.item10;
                ucItem11.InputText = check.item11;
                ucItem12.InputText = check.item12;
                ucItem13.InputText = check.item13;
                ucJarno.InputText = check.jarno;

                ucBagNumber.InputText = check.bagnumber;

                ucBagRemark.InputText = check.bagremark;
                ucBagMachine.InputText = check.bagmachine;
                ucBagweight.InputText = check.bagweight;

                // tabIndex chooses which tab is shown, the first one by default.
                tabControl1.SelectedIndex = tabIndex;
            } 

            r = await Commons.getCheckDetail(Convert.ToString(checkid));
            if (r.code == "0")
            {
                checkDetailGrid1.Rows.Clear();
                  Newtonsoft.Json.Linq.JArray  oArray = (Newtonsoft.Json.Linq.JArray)r.data;
                foreach (Newtonsoft.Json.Linq.JObject o in oArray)
                {
                    var detail = o.ToObject<checkDetail>();
                    // Each row gets a clone of every column's cell template, so it has the grid's
                    // cells before values are set by index.
                    DataGridViewRow newRow = new DataGridViewRow();
                    foreach (DataGridViewColumn c in checkDetailGrid1.Columns)
                    {
                        newRow.Cells.Add(c.CellTemplate.Clone() as DataGridViewCell);
                    }
                    newRow.Cells[0].Value = detail.bugname;
                    newRow.Cells[3].Value = detail.bugposition;
                    newRow.Cells[4].Value = detail.bugcount;
                    newRow.Cells[5].Value = detail.bugscore;
                    newRow.Cells[6].Value = detail.checkcode;
                    newRow.Cells[7].Value = detail.remark;

                  checkDetailGrid1.Rows.Add(newRow);

                    // Making the last row current and scrolling to it keeps the newest defect in
                    // view.
                    checkDetailGrid1.CurrentCell = checkDetailGrid1.Rows[checkDetailGrid1.RowCount - 1].Cells[0];

                    checkDetailGrid1.FirstDisplayedScrollingRowIndex = checkDetailGrid1.Rows.Count - 1;
                }
                sumcheckDetailGrid1();
            }
        }

        private async void ucBtnExt3_BtnClick(object sender, EventArgs e)
        {
            // The empty-string check comes first because Convert.ToInt32 throws on an empty
            // string.
            if (!"".Equals(ucItem8.Tag) && Convert.ToInt32(ucItem8.Tag) > 0)
            {
               var r= await Commons.downloadPrintTemplate(Convert.ToInt32(ucItem8.Tag),"ITEM" );
                if (r.code == "0") {
                    // A downloaded template's name becomes the default PrintTemplate-check in the
                    // 批发管家 section; the bill download runs second, so its name wins when both
                    // succeed.
                    ini.writeIni("批发管家", "PrintTemplate-check", (string)r.data);
                    this.ucOncount.Tag = 0;
                    this.ucRollRemark.Text = "下载面料模版成功,请选择打印模板";
                    this.getLocalFiles();
                }
                else
                {
                    this.ucOncount.Tag = 0;
                    this.ucRollRemark.Text = "面料发生错误" + r.msg;
                }
            }
            if (!"".Equals(labBillId.Tag) && Convert.ToInt32(labBillId.Tag) > 0)
            {
              var  r = await Commons.downloadPrintTemplate(Convert.ToInt32(labBillId.Tag),"BILL" );
                if (r.code == "0")
                {
                    ini.writeIni("批发管家", "PrintTemplate-check", (string)r.data);
                    this.ucOncount.Tag = 0;
                    this.ucRollRemark.Text = "下载订单模版成功,请选择打印模板";
                    this.getLocalFiles();
                }
                else
                {
                    this.ucOncount.Tag = 0;
                    this.ucRollRemark.Text = "订单发生错误" + r.msg;
                }
            }
        }

        private async  void ucBtnExt5_BtnClick(object sender, EventArgs e)
        {
            var passDialog = new FrmPass();
            if (passDialog.ShowDialog(this) == DialogResult.OK)
            {
                var r= await Commons.getPassword();
                if (r.code == "0")
                {
                    // The settings form opens only when the typed password equals the one that
                    // getPassword returns.
                    if((string)r.data == passDialog.getPass()) 
                    {
                        FrmSetting form = new FrmSetting();
                        form.Show();
                    }
                    else
                    {
                        MessageBox.Show("系统出错了", "报错？", MessageBoxButtons.OKCancel);

                    }
                }
                else
                {
                    MessageBox.Show("系统出错了", "报错？", MessageBoxButtons.OKCancel);
                }
            }
        }

        private void ucPanelBuglist_Click(object sender, MouseEventArgs e)
        {
        }

        private void ucBillCode_Enter(object sender, EventArgs e)
        {
            // The bill field is filled maroon while it has focus and white once focus leaves.
            this.ucBillCode.FillColor = System.Drawing.Color.Maroon;
        }

        private void ucBillCode_Leave(object sender, EventArgs e)
        {
            this.ucBillCode.FillColor = System.Drawing.Color.White;
        }

    }
}
