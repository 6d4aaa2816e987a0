using HZH_Controls.Controls;
using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    partial class Fenbao
    {
        protected FormDragging FormDragger;
        protected Button selPanelcloseBtn;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.FormDragger = new FormDragging(this.components) { Form = this };
            this.SuspendLayout();

            // the top: the counter and the scale, browsing, status
            this.panelTop = new Panel { Name = "panelTop", Dock = DockStyle.Top, Height = 100, BackColor = Color.White };
            this.ucOncount = new UCLEDNums { Name = "ucOncount", Location = new Point(10, 8), Size = new Size(300, 84), Value = "0.0" };
            this.labText = new Label { Name = "labText", Text = "米数", Location = new Point(315, 30), Size = new Size(70, 40), Font = new Font("Microsoft YaHei", 16F), Cursor = Cursors.Hand };
            this.ucCutCount = new UCLEDNums { Name = "ucCutCount", Location = new Point(390, 8), Size = new Size(260, 84), Value = "0.0" };
            this.label5 = new Label { Name = "label5", Text = "重量", Location = new Point(655, 30), Size = new Size(70, 40), Font = new Font("Microsoft YaHei", 16F) };
            this.ucBtnClear = Btn("ucBtnClear", "清空", 730, 20, 110);
            this.ucBtnUp = Btn("ucBtnUp", "上卷", 850, 20, 110);
            this.ucBtnDown = Btn("ucBtnDown", "下卷", 970, 20, 110);
            this.ucBtnExt7 = Btn("ucBtnExt7", "换卷", 1090, 20, 110);
            this.ucRollRemark = new UCRollText { Name = "ucRollRemark", Location = new Point(1215, 5), Size = new Size(690, 50), Font = new Font("Microsoft YaHei", 14F), ForeColor = Color.FromArgb(255, 77, 59), Text = "新增" };
            this.labMsg = new Label { Name = "labMsg", Location = new Point(1215, 60), Size = new Size(690, 30) };
            this.panelTop.Controls.AddRange(new Control[] { this.labMsg, this.ucOncount, this.labText, this.ucCutCount, this.label5, this.ucBtnClear, this.ucBtnUp, this.ucBtnDown, this.ucBtnExt7, this.ucRollRemark });

            // the input fields of a roll; their places can be moved (F10) and saved (button2)
            this.panelMain = new Panel { Name = "panelMain", Dock = DockStyle.Left, Width = 527, AutoScroll = true, BackColor = Color.FromArgb(247, 247, 247) };
            this.label3 = new Label { Name = "label3", Text = "订单", Location = new Point(5, 10), Size = new Size(80, 36), TextAlign = ContentAlignment.MiddleRight };
            this.ucBillCode = new UCComboxGrid { Name = "ucBillCode", Location = new Point(90, 5), Size = new Size(429, 42) };
            this.labBillId = new Label { Name = "labBillId", Text = "明细", Location = new Point(5, 56), Size = new Size(80, 36), TextAlign = ContentAlignment.MiddleRight };
            this.ucBillDetail = new UCComboxGrid { Name = "ucBillDetail", Location = new Point(90, 51), Size = new Size(429, 42) };
            this.label4 = new Label { Name = "label4", Text = "品名", Location = new Point(5, 102), Size = new Size(80, 36), TextAlign = ContentAlignment.MiddleRight };
            this.ucItem8 = new UCComboxGrid { Name = "ucItem8", Location = new Point(90, 97), Size = new Size(429, 42) };
            this.ucCheckCode = Field("ucCheckCode", "卷号", 0, 143);
            this.ucProductionSN = Field("ucProductionSN", "缸号", 1, 143);
            this.ucJarno = Field("ucJarno", "缸次", 0, 189);
            this.ucUserCode = Field("ucUserCode", "工号", 1, 189);
            this.ucBagNumber = Field("ucBagNumber", "包号", 0, 235);
            this.ucBagMachine = Field("ucBagMachine", "扫码", 1, 235);
            this.ucBagweight = Field("ucBagweight", "包重", 0, 281);
            this.ucBagRemark = Field("ucBagRemark", "包备注", 1, 281);
            this.ucPatchCount = Field("ucPatchCount", "加减", 0, 327);
            this.ucTextBoxEx7 = Field("ucTextBoxEx7", "系数", 1, 327);
            this.ucItem1 = Field("ucItem1", "克重", 0, 373);
            this.ucItem2 = Field("ucItem2", "款号", 1, 373);
            this.ucItem3 = Field("ucItem3", "质量", 0, 419);
            this.ucItem4 = Field("ucItem4", "成分", 1, 419);
            this.ucItem6 = Field("ucItem6", "门幅", 0, 465);
            this.ucItem7 = Field("ucItem7", "幅宽", 1, 465);
            this.ucItem9 = Field("ucItem9", "颜色", 0, 511);
            this.ucItem10 = Field("ucItem10", "客户", 1, 511);
            this.ucItem11 = Field("ucItem11", "条码", 0, 557);
            this.ucItem12 = Field("ucItem12", "备用1", 1, 557);
            this.ucItem13 = Field("ucItem13", "备用2", 0, 603);
            this.label1 = new Label { Name = "label1", Text = "标签", Location = new Point(265, 608), Size = new Size(250, 36), TextAlign = ContentAlignment.MiddleCenter };
            this.ucRemark = Field("ucRemark", "备注", 0, 649);
            this.ucRemark.Width = 514;
            this.button2 = new Button { Name = "button2", Text = "保存位置", Location = new Point(5, 760), Size = new Size(120, 40) };
            this.cancelPositonBtn = new Button { Name = "cancelPositonBtn", Text = "恢复位置", Location = new Point(135, 760), Size = new Size(120, 40) };
            this.ucProductionSN.IsShowSearchBtn = true;
            this.ucBagNumber.IsShowSearchBtn = true;
            this.ucBagMachine.IsShowSearchBtn = true;
            this.ucUserCode.IsShowSearchBtn = true;
            this.ucUserCode.IsShowKeyboard = true;
            this.ucItem3.IsShowKeyboard = true;
            this.ucRemark.IsShowKeyboard = true;
            this.panelMain.Controls.AddRange(new Control[] { this.label3, this.ucBillCode, this.labBillId, this.ucBillDetail, this.label4, this.ucItem8,
                this.ucCheckCode, this.ucProductionSN, this.ucJarno, this.ucUserCode, this.ucBagNumber, this.ucBagMachine, this.ucBagweight, this.ucBagRemark,
                this.ucPatchCount, this.ucTextBoxEx7, this.ucItem1, this.ucItem2, this.ucItem3, this.ucItem4, this.ucItem6, this.ucItem7, this.ucItem9,
                this.ucItem10, this.ucItem11, this.ucItem12, this.ucItem13, this.label1, this.ucRemark, this.button2, this.cancelPositonBtn });

            // the right: grade, save and print
            this.panelRight = new Panel { Name = "panelRight", Dock = DockStyle.Right, Width = 430, BackColor = Color.White };
            this.panelGrade = new Panel { Name = "panelGrade", Location = new Point(10, 5), Size = new Size(410, 40) };
            this.ucRadioButton1 = new UCRadioButton { Name = "ucRadioButton1", TextValue = "A", GroupName = "grade", Location = new Point(0, 5), Checked = true };
            this.ucRadioButton2 = new UCRadioButton { Name = "ucRadioButton2", TextValue = "B", GroupName = "grade", Location = new Point(130, 5) };
            this.ucRadioButton3 = new UCRadioButton { Name = "ucRadioButton3", TextValue = "C", GroupName = "grade", Location = new Point(260, 5) };
            this.panelGrade.Controls.AddRange(new Control[] { this.ucRadioButton1, this.ucRadioButton2, this.ucRadioButton3 });
            this.ucBtnExt1 = Btn("ucBtnExt1", "保存", 10, 55, 200);
            this.ucBtnExt4 = Btn("ucBtnExt4", "保存打印", 220, 55, 200);
            this.ucPrintBtn = new UCDropDownBtn { Name = "ucPrintBtn", BtnText = "选择标签打印", Location = new Point(10, 125), Size = new Size(200, 60) };
            this.ucPrintBtn2 = new UCDropDownBtn { Name = "ucPrintBtn2", BtnText = "选择清单打印", Location = new Point(220, 125), Size = new Size(200, 60) };
            this.ucBtnExt6 = Btn("ucBtnExt6", "保存打印清单", 10, 195, 200);
            this.ucBtnExt2 = Btn("ucBtnExt2", "删除", 220, 195, 200);
            this.ucBtnExt3 = Btn("ucBtnExt3", "下载模板", 10, 265, 200);
            this.ucBtnExt5 = Btn("ucBtnExt5", "设置", 220, 265, 200);
            this.ucBtnFinish = new UCArrow { Name = "ucBtnFinish", BtnText = "本缸完成", Location = new Point(10, 335), Size = new Size(250, 60) };
            this.prview = new CheckBox { Name = "prview", Text = "预览", Location = new Point(280, 350), AutoSize = true };
            this.ucPrintNum = new UCNumTextBox { Name = "ucPrintNum", Location = new Point(10, 405), Num = 1 };
            this.ucNumTextBox1 = new UCNumTextBox { Name = "ucNumTextBox1", Location = new Point(220, 405), Visible = false };
            this.ucControlBase3 = new UCControlBase { Name = "ucControlBase3", Location = new Point(10, 450), Size = new Size(410, 2), FillColor = Color.LightGray };
            this.ucSplitLine_V2 = new UCSplitLine_V { Name = "ucSplitLine_V2", Dock = DockStyle.Left };
            this.panelRight.Controls.AddRange(new Control[] { this.panelGrade, this.ucBtnExt1, this.ucBtnExt4, this.ucPrintBtn, this.ucPrintBtn2, this.ucBtnExt6, this.ucBtnExt2,
                this.ucBtnExt3, this.ucBtnExt5, this.ucBtnFinish, this.prview, this.ucPrintNum, this.ucNumTextBox1, this.ucControlBase3, this.ucSplitLine_V2 });

            // the middle: the defect list above, the roll list and the query page below
            this.panelSimple = new Panel { Name = "panelSimple", Dock = DockStyle.Fill };
            this.ucPanelBuglist = new UCPanelTitle { Name = "ucPanelBuglist", Title = "疵点", Dock = DockStyle.Right, Width = 480, Padding = new Padding(0, 32, 0, 0) };
            this.checkDetailGrid1 = new FzerpDatagrid { Name = "checkDetailGrid1", Dock = DockStyle.Fill, AutoGenerateColumns = false };
            this.bugname = Column("bugname", "疵点", "bugname", 110);
            this.id = Column("id", "id", "id", 40);
            this.checkinfoid = Column("checkinfoid", "checkinfoid", "checkinfoid", 40);
            this.bugposition = Column("bugposition", "位置", "bugposition", 70);
            this.bugcount = Column("bugcount", "数量", "bugcount", 55);
            this.bugscore = Column("bugscore", "扣分", "bugscore", 55);
            this.checkcode = Column("checkcode", "工号", "checkcode", 60);
            this.remark = Column("remark", "备注", "remark", 200);
            this.id.Visible = false;
            this.checkinfoid.Visible = false;
            this.checkDetailGrid1.Columns.AddRange(new DataGridViewColumn[] { this.bugname, this.id, this.checkinfoid, this.bugposition, this.bugcount, this.bugscore, this.checkcode, this.remark });
            this.labBugmsg = new Label { Name = "labBugmsg", Location = new Point(5, 2), Size = new Size(470, 40) };
            this.button1 = new Button { Name = "button1", Text = "删除疵点", Location = new Point(5, 44), Size = new Size(150, 44) };
            this.butLianxu = new Button { Name = "butLianxu", Text = "连续疵点", Location = new Point(165, 44), Size = new Size(150, 44) };
            var bugTotals = new Panel { Dock = DockStyle.Bottom, Height = 92 };
            bugTotals.Controls.AddRange(new Control[] { this.labBugmsg, this.button1, this.butLianxu });
            this.ucPanelBuglist.Controls.AddRange(new Control[] { this.checkDetailGrid1, bugTotals });

            this.tabControl1 = new TabControl { Name = "tabControl1", Dock = DockStyle.Bottom, Height = 330 };
            this.tabPage1 = new TabPage { Name = "tabPage1", Text = "唛头列表", Size = new Size(1000, 296) };
            this.tabPage2 = new TabPage { Name = "tabPage2", Text = "标签查询", Size = new Size(1000, 296) };
            this.ucPanelChecklistBag = new UCPanelTitle { Name = "ucPanelChecklistBag", Title = "本缸唛头", Dock = DockStyle.Fill, Size = new Size(1000, 296) };
            this.bagGrid = new FzerpDatagrid { Name = "bagGrid", ReadOnly = true, Location = new Point(0, 32), Size = new Size(700, 262), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom, AutoGenerateColumns = false };
            this.dataGridViewTextBoxColumn1 = Column("dataGridViewTextBoxColumn1", "编号", "id", 90);
            this.dataGridViewTextBoxColumn2 = Column("dataGridViewTextBoxColumn2", "卷号", "checkCode", 90);
            this.dataGridViewTextBoxColumn10 = Column("dataGridViewTextBoxColumn10", "数量", "oncount", 100);
            this.dataGridViewTextBoxColumn11 = Column("dataGridViewTextBoxColumn11", "重量", "cutcount", 100);
            this.dataGridViewTextBoxColumn12 = Column("dataGridViewTextBoxColumn12", "等级", "grade", 80);
            this.bagGrid.Columns.AddRange(new DataGridViewColumn[] { this.dataGridViewTextBoxColumn1, this.dataGridViewTextBoxColumn2, this.dataGridViewTextBoxColumn10, this.dataGridViewTextBoxColumn11, this.dataGridViewTextBoxColumn12 });
            this.labBag = new Label { Name = "labBag", Location = new Point(710, 40), Size = new Size(300, 30) };
            this.butBag = new Button { Name = "butBag", Text = "删除", Location = new Point(710, 80), Size = new Size(120, 44) };
            this.button5 = new Button { Name = "button5", Text = "补打", Location = new Point(710, 130), Size = new Size(120, 44) };
            this.label7 = new Label { Name = "label7", Text = "双击查看/修改", Location = new Point(710, 180), AutoSize = true };
            this.ucPanelChecklistBag.Controls.AddRange(new Control[] { this.bagGrid, this.labBag, this.butBag, this.button5, this.label7 });
            this.tabPage1.Controls.Add(this.ucPanelChecklistBag);

            this.queBillcode = new UCTextBoxEx { Name = "queBillcode", LabInput = "订单", Location = new Point(5, 5), Size = new Size(230, 42) };
            this.queJarno = new UCTextBoxEx { Name = "queJarno", LabInput = "缸号", Location = new Point(240, 5), Size = new Size(230, 42) };
            this.queId = new UCTextBoxEx { Name = "queId", LabInput = "编号", Location = new Point(475, 5), Size = new Size(230, 42) };
            this.queItemname = new UCTextBoxEx { Name = "queItemname", LabInput = "品名", Location = new Point(710, 5), Size = new Size(230, 42) };
            this.bDate = new DateTimePicker { Name = "bDate", Location = new Point(5, 55), Width = 150, Format = DateTimePickerFormat.Short };
            this.label6 = new Label { Name = "label6", Text = "至", Location = new Point(160, 58), AutoSize = true };
            this.eDate = new DateTimePicker { Name = "eDate", Location = new Point(190, 55), Width = 150, Format = DateTimePickerFormat.Short };
            this.butQuery = new Button { Name = "butQuery", Text = "查询", Location = new Point(350, 52), Size = new Size(100, 36) };
            this.butDelete = new Button { Name = "butDelete", Text = "删除", Location = new Point(460, 52), Size = new Size(100, 36) };
            this.button3 = new Button { Name = "button3", Text = "补打", Location = new Point(570, 52), Size = new Size(100, 36) };
            this.button4 = new Button { Name = "button4", Text = "button4", Visible = false };
            this.labSum = new Label { Name = "labSum", Location = new Point(680, 58), Size = new Size(300, 30) };
            this.checkGrid = new FzerpDatagrid { Name = "checkGrid", ReadOnly = true, Location = new Point(5, 95), Size = new Size(930, 198), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom, AutoGenerateColumns = false };
            this.CheckInfoID2 = Column("CheckInfoID2", "编号", "id", 80);
            this.dataGridViewTextBoxColumn4 = Column("dataGridViewTextBoxColumn4", "订单", "billCode", 120);
            this.dataGridViewTextBoxColumn7 = Column("dataGridViewTextBoxColumn7", "品名", "item8", 160);
            this.taskNo = Column("taskNo", "缸号", "taskNo", 100);
            this.dataGridViewTextBoxColumn5 = Column("dataGridViewTextBoxColumn5", "数量", "oncount", 90);
            this.dataGridViewTextBoxColumn6 = Column("dataGridViewTextBoxColumn6", "重量", "cutcount", 90);
            this.dataGridViewTextBoxColumn8 = Column("dataGridViewTextBoxColumn8", "卷号", "checkCode", 80);
            this.checkGrid.Columns.AddRange(new DataGridViewColumn[] { this.CheckInfoID2, this.dataGridViewTextBoxColumn4, this.dataGridViewTextBoxColumn7, this.taskNo, this.dataGridViewTextBoxColumn5, this.dataGridViewTextBoxColumn6, this.dataGridViewTextBoxColumn8 });
            this.tabPage2.Controls.AddRange(new Control[] { this.queBillcode, this.queJarno, this.queId, this.queItemname, this.bDate, this.label6, this.eDate, this.butQuery, this.butDelete, this.button3, this.button4, this.labSum, this.checkGrid });
            this.tabControl1.TabPages.AddRange(new TabPage[] { this.tabPage1, this.tabPage2 });
            this.panelSimple.Controls.Add(this.ucPanelBuglist);

            // over the middle: the defect buttons, the option panel and the 4-point keypad
            this.ucPanelBugs = new UCPanelTitle { Name = "ucPanelBugs", Title = "疵点 (点此放大/还原)", Location = new Point(527, 140), Size = new Size(480, 500) };
            this.ucPanelBugs2 = new Panel { Name = "ucPanelBugs2", Visible = false };
            this.ucSelPanel = new UCPanelTitle { Name = "ucSelPanel", Title = "选择", Location = new Point(10, 180), Size = new Size(505, 480), Visible = false };
            this.ucSelPanel2 = new Panel { Name = "ucSelPanel2", Location = new Point(0, 40), Size = new Size(503, 438), AutoScroll = true };
            this.selPanelCheck = new CheckBox { Name = "selPanelCheck", Text = "追加", Location = new Point(300, 4), Size = new Size(80, 26) };
            this.selPanelcloseBtn = new Button { Name = "selPanelcloseBtn", Text = "关闭", Location = new Point(400, 2), Size = new Size(90, 30) };
            this.ucSelPanel.Controls.AddRange(new Control[] { this.ucSelPanel2, this.selPanelCheck, this.selPanelcloseBtn });
            this.ucKeyBorderNum41 = new UCKeyBorderNum4 { Name = "ucKeyBorderNum41", Location = new Point(560, 300), Visible = false };

            this.Controls.Add(this.ucKeyBorderNum41);
            this.Controls.Add(this.ucSelPanel);
            this.Controls.Add(this.ucPanelBugs);
            this.Controls.Add(this.ucPanelBugs2);
            this.Controls.Add(this.panelSimple);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelTop);
            this.Name = "Fenbao";
            this.Title = "验布";
            this.KeyPreview = true;
            this.Font = new Font("Microsoft YaHei", 10.5F);

            // events
            this.Load += this.Form1_Load;
            this.KeyDown += this.Form1_KeyDown;
            this.FormClosed += this.Form1_FormClosed;
            this.Report.FetchRecord += this.ReportFetchRecord;
            this.labText.Click += this.labText_Click;
            this.label1.MouseDown += this.label1_MouseDown;
            this.label1.MouseMove += this.label1_MouseMove;
            this.ucRollRemark.Load += this.ucRollRemark_Load;
            this.ucBtnClear.BtnClick += this.ucBtnClear_BtnClick;
            this.ucBtnUp.BtnClick += this.ucBtnUp_BtnClick;
            this.ucBtnDown.BtnClick += this.ucBtnUp_BtnClick;
            this.ucBtnExt7.BtnClick += this.ucBtnUp_BtnClick;
            this.ucBillCode.SelectedChangedEvent += this.ucBillCode_SelectedChangedEvent;
            this.ucBillCode.Enter += this.ucBillCode_Enter;
            this.ucBillCode.Leave += this.ucBillCode_Leave;
            this.ucBillDetail.SelectedChangedEvent += this.ucBillDetail_SelectedChangedEvent;
            this.ucItem8.SelectedChangedEvent += this.ucItem8_SelectedChangedEvent;
            this.ucProductionSN.SearchClick += this.ucProductionSN_newSN;
            this.ucProductionSN.TextChanged += this.ucProductionSN_TextChanged;
            this.ucBagNumber.SearchClick += this.ucBagNumber_newSN;
            this.ucBagNumber.TextChanged += this.ucBagNumber_TextChanged_1;
            this.ucBagMachine.SearchClick += this.ucBagMachine_SearchClick;
            this.ucBagMachine.txtInput.KeyDown += this.ucBagMachine_KeyDown2;
            this.ucUserCode.SearchClick += this.ucUserCode_SearchClick;
            this.button2.Click += this.button2_Click;
            this.cancelPositonBtn.Click += this.cancelPositonBtn_Click;
            this.ucBtnExt1.BtnClick += this.ucBtnExt1_BtnClick;
            this.ucBtnExt4.BtnClick += this.ucBtnExt4_BtnClick;
            this.ucPrintBtn.BtnClick += this.ucPrintBtn_BtnClick;
            this.ucPrintBtn2.BtnClick += this.ucPrintBtn2_BtnClick;
            this.ucBtnExt6.BtnClick += this.ucBtnExt6_BtnClick;
            this.ucBtnExt2.BtnClick += this.ucBtnExt2_BtnClick;
            this.ucBtnExt3.BtnClick += this.ucBtnExt3_BtnClick;
            this.ucBtnExt5.BtnClick += this.ucBtnExt5_BtnClick;
            this.ucBtnFinish.BtnClick += this.ucBtnFinish_BtnClick;
            this.checkDetailGrid1.CellValueChanged += this.checkDetailGrid1_CellValueChanged;
            this.ucPanelBuglist.MouseClick += this.ucPanelBuglist_Click;
            this.button1.Click += this.button1_Click;
            this.butLianxu.Click += this.butLianxu_Click;
            this.tabControl1.Selected += this.tabControl1_Selected;
            this.bagGrid.DoubleClick += this.bagGrid_DoubleClick;
            this.butBag.Click += this.butBag_Click;
            this.button5.Click += this.button5_Click;
            this.butQuery.Click += this.butQuery_Click;
            this.butDelete.Click += this.butDelete_Click;
            this.button3.Click += this.button3_Click;
            this.checkGrid.DoubleClick += this.checkGrid_DoubleClick;
            this.ucPanelBugs.Click += this.ucPanelBugs_Click;
            this.selPanelcloseBtn.Click += this.selPanelcloseBtn_Click;
            this.ucKeyBorderNum41.NumClick += this.ucKeyBorderNum41_NumClick;
            this.ucKeyBorderNum41.Load += this.ucKeyBorderNum41_Load;
            this.ResumeLayout(false);
        }

        /// <summary>Puts the fields into the start state of a new roll.</summary>
        private void initform()
        {
            clearAllData();
            ucOncount.Tag = 0;
            ucRollRemark.Text = "新增";
        }

        private static UCBtnExt Btn(string name, string text, int x, int y, int width)
        {
            return new UCBtnExt { Name = name, BtnText = text, Location = new Point(x, y), Size = new Size(width, 60), BtnFont = new Font("Microsoft YaHei", 14F) };
        }

        private static UCTextBoxEx Field(string name, string caption, int column, int y)
        {
            return new UCTextBoxEx { Name = name, LabInput = caption, Location = new Point(5 + column * 260, y), Size = new Size(254, 42) };
        }

        private static DataGridViewTextBoxColumn Column(string name, string header, string dataPropertyName, int width)
        {
            return new DataGridViewTextBoxColumn { Name = name, HeaderText = header, DataPropertyName = dataPropertyName, Width = width };
        }
    }
}
