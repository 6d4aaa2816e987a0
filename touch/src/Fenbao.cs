/*
 * Runs a WinForms entry form whose setup happens in two steps: the constructor loads settings from
 * touch.ini into the form and the conform dialog, and InitAfterConstructor must then be called to
 * fill the pick-lists, build the defect buttons and apply button permissions. Slow server lookups
 * for bill codes and items are queued with runInBackground and run one at a time, in arrival
 * order, by backThreadFunc. Those jobs hand their results back to the UI thread with Invoke. The
 * bill, bill-detail and item drop-down grids take their column layout from JSON in Commons.ini, or
 * use built-in columns. Choosing an item copies its fields into the entry boxes and can fetch a
 * new check code.
 */
using gregn6Lib;
using HZH_Controls;
using HZH_Controls.Controls;
using HZH_Controls.Forms;
using Microsoft.CSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using touch.tools;

namespace touch
{
    public partial class Fenbao : FrmWithTitle
    {
        fzerpSP SP = new fzerpSP();
        /// <summary>
        /// Relative path, so it resolves against the process's current directory. The constructor,
        /// createList, createSelPanel and the item selection read from this object, while initBtn
        /// and initGrid read Commons.ini instead.
        /// </summary>
        protected IniFile ini = new IniFile("./touch.ini");
        protected Point m_lastPoint;
        protected Point m_lastMPoint;
        List<object> checkDetailList = new List<object>();
        object thisLock = new object();
        private GridppReport Report = new GridppReport();
        decimal printNum = 1;
        /// <summary>
        /// Starting value only; the constructor replaces it with the codeLen setting, which itself
        /// defaults to "00".
        /// </summary>
        string dispFormat = "00";
        /// <summary>
        /// Created with the form so the constructor can preload its meter and weight adjustments,
        /// page count, ratio text and isDingma checkbox from the ini file before it is ever shown.
        /// </summary>
        FrmConform conform = new FrmConform();
        private ICodeCompiler comp = new CSharpCodeProvider().CreateCompiler();
        private CompilerParameters cp = new CompilerParameters();
        protected int ucPanelBugs_left = 0;
        protected int ucPanelBugs_width = 0;
        protected System.ComponentModel.IContainer components = null;

        protected UCRollText ucRollRemark;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Panel panelSimple;
        private TabPage tabPage2;
        private UCControlBase ucControlBase3;
        private UCBtnExt ucBtnExt2;
        private UCDropDownBtn ucPrintBtn;
        private UCBtnExt ucBtnExt1;
        private UCSplitLine_V ucSplitLine_V2;
        private DateTimePicker eDate;
        private DateTimePicker bDate;
        private UCTextBoxEx queId;
        private UCTextBoxEx queJarno;
        private UCTextBoxEx queItemname;
        private UCTextBoxEx queBillcode;
        private Label label6;
        private Button butDelete;
        private Button butQuery;
        private FzerpDatagrid checkGrid;
        private CheckBox prview;
        private Label labMsg;
        private Label labSum;
        private UCBtnExt ucBtnExt3;
        private UCBtnExt ucBtnExt4;
        private UCBtnExt ucBtnExt5;
        private UCBtnExt ucBtnExt6;
        private UCDropDownBtn ucPrintBtn2;
        protected Panel panelMain;
        private Button button2;
        private UCTextBoxEx ucPatchCount;
        private UCTextBoxEx ucBagNumber;
        private UCTextBoxEx ucItem11;
        private UCTextBoxEx ucItem10;
        private UCTextBoxEx ucItem9;
        private UCTextBoxEx ucRemark;
        private UCTextBoxEx ucJarno;
        private UCTextBoxEx ucTextBoxEx7;
        private UCTextBoxEx ucItem2;
        private UCTextBoxEx ucItem7;
        private UCTextBoxEx ucItem1;
        private UCTextBoxEx ucProductionSN;
        private UCTextBoxEx ucItem3;
        private UCTextBoxEx ucUserCode;
        private UCTextBoxEx ucCheckCode;
        private Button cancelPositonBtn;
        protected UCComboxGrid ucBillCode;
        protected UCComboxGrid ucItem8;
        private UCTextBoxEx ucItem13;
        private UCTextBoxEx ucItem12;
        private UCTextBoxEx ucItem6;
        private UCTextBoxEx ucItem4;
        public UCNumTextBox ucPrintNum;
        protected UCTextBoxEx ucBagMachine;
        private UCTextBoxEx ucBagRemark;
        private UCTextBoxEx ucBagweight;
        public UCNumTextBox ucNumTextBox1;
        private Label label4;
        private Label label3;
        private Label labBillId;
        private Panel panelRight;
        private UCPanelTitle ucPanelBuglist;
        private Label labBugmsg;
        private DataGridViewTextBoxColumn bugname;
        private DataGridViewTextBoxColumn id;
        private DataGridViewTextBoxColumn checkinfoid;
        private DataGridViewTextBoxColumn bugposition;
        private DataGridViewTextBoxColumn bugcount;
        private DataGridViewTextBoxColumn bugscore;
        private DataGridViewTextBoxColumn checkcode;
        private DataGridViewTextBoxColumn remark;
        private Button button1;
        private Label label1;
        private UCBtnExt ucBtnUp;
        private UCBtnExt ucBtnClear;
        private Panel panelTop;
        private UCLEDNums ucCutCount;
        public UCLEDNums ucOncount;
        private Label labText;
        private Label label5;
        private Panel panelGrade;
        private UCRadioButton ucRadioButton3;
        private UCRadioButton ucRadioButton2;
        private UCRadioButton ucRadioButton1;
        private UCBtnExt ucBtnDown;
        private UCBtnExt ucBtnExt7;
        private FzerpDatagrid checkDetailGrid1;
        private UCPanelTitle ucPanelChecklistBag;
        private Label labBag;
        private Button butBag;
        private Label label7;
        private DataGridViewTextBoxColumn CheckInfoID2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private DataGridViewTextBoxColumn taskNo;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        protected FzerpDatagrid bagGrid;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
        protected UCComboxGrid ucBillDetail;
        private Button button3;
        private Button button4;
        private Button button5;
        private UCArrow ucBtnFinish;
        protected UCPanelTitle ucPanelBugs;
        private UCKeyBorderNum4 ucKeyBorderNum41;
        protected UCPanelTitle ucSelPanel;
        protected CheckBox selPanelCheck;
        private Panel ucPanelBugs2;
        private Panel ucSelPanel2;
        private Button butLianxu;

        public Fenbao()
        {
            // Instance is assigned before InitializeComponent, so it already refers to this form
            // while the designer code builds the controls.
            Instance = this;
            InitializeComponent();
            // Turns off the WinForms cross-thread check; the background jobs set
            // frmLoading.CurrentMsg from the worker thread without going through Invoke.
            CheckForIllegalCrossThreadCalls = false;
            dispFormat = ini.readIni("codeLen", "00");
            conform.ucPatchCount22.Num = Utils.toDecimal(ini.readIni("米数加减", "0"));
            conform.ucPatchCount33.Num = Utils.toDecimal(ini.readIni("重量加减", "0"));
            conform.ucPrintNum.Num = ini.readIni("pages", "1").ToDecimal();
            conform.ucTextBili.InputText = ini.readIni("xishu", "1");
            // The setting is parsed as an integer first: "1" or any other non-zero number checks
            // the box, "0" clears it, and non-numeric text throws FormatException.
            conform.isDingma.Checked = Convert.ToBoolean(Convert.ToInt32(ini.readIni("Dingma", "1")));
            ucBagMachine.txtInput.Clear();
            ucBagMachine.txtInput.Focus();
            this.ucRemark.Multiline = true;
            this.ucRemark.IsShowClearBtn = true;
            this.ucRemark.Height = 100;
            // The inner text box is kept 2 px shorter than its 100 px container so it sits inside
            // the control's border.
            this.ucRemark.txtInput.Height = 98;
            this.ucRemark.SuppressDefaultKeyboardBehavior(true);
            // Each lambda passes the field's name, so one ucRemark_KeyboardClick handler can tell
            // which of the three boxes asked for the keyboard.
            this.ucRemark.KeyboardClick += new EventHandler((sender, e) => ucRemark_KeyboardClick(sender, e, "ucRemark"));
            this.ucUserCode.SuppressDefaultKeyboardBehavior(true);
            this.ucUserCode.KeyboardClick += new EventHandler((sender, e) => ucRemark_KeyboardClick(sender, e, "ucUserCode"));
            this.ucItem3.SuppressDefaultKeyboardBehavior(true);
            this.ucItem3.KeyboardClick += new EventHandler((sender, e) => ucRemark_KeyboardClick(sender, e, "ucItem3"));
            initPostion();
        }
        /// <summary>
        /// Call once after the constructor. initGrid queues the bill and item lookups, which run
        /// later on the background thread, and createList builds the defect buttons before initBtn
        /// applies the ini permissions. The grids have AutoGenerateColumns turned off before their
        /// own InitAfterConstructor, so they only show configured columns.
        /// </summary>
        public void InitAfterConstructor()
        {
            frmLoading.CurrentMsg = new KeyValuePair<int, string>(10, "正在初始化配置...");
            this.SP.initMabiao();
            this.SP.initChen();
            GetTimerStart();
            initGrid();
            initform();
            initPanel2();
            createList();
            initBtn();
            ucBillCode.Focus();
            bagGrid.AutoGenerateColumns = false;
            checkDetailGrid1.InitAfterConstructor();
            checkGrid.InitAfterConstructor();
            bagGrid.InitAfterConstructor();
        }

        /// <summary>
        /// Each control is enabled only when its Commons.ini flag is exactly "0", as decided by
        /// str2bool.
        /// </summary>
        private void initBtn()
        {
            this.ucBtnExt2.Enabled = str2bool(Commons.ini.readIni("delCheck"));
            this.butDelete.Enabled = str2bool(Commons.ini.readIni("delCheck"));
            this.ucBtnExt1.Enabled = str2bool(Commons.ini.readIni("saveLabel"));
            this.ucBtnExt4.Enabled = str2bool(Commons.ini.readIni("printLabel"));
            this.ucPrintBtn.Enabled = str2bool(Commons.ini.readIni("selectLabel"));
            this.ucPrintBtn2.Enabled = str2bool(Commons.ini.readIni("selectLabel"));
            this.ucItem8.Enabled = str2bool(Commons.ini.readIni("relationBill"));
            this.ucBillCode.Enabled = str2bool(Commons.ini.readIni("selectBill"));
            // With the bagList flag set to "0", the bag list panel is opened by calling its click
            // handler with null sender and arguments.
            if (str2bool(Commons.ini.readIni("bagList")))
            {
                ucPanelBuglist_Click(null, null);
            }
        }
        /// <summary>
        /// Returns true only for the exact string "0". The values "1", "" and anything else give
        /// false, and in initBtn that disables the control.
        /// </summary>
        private bool str2bool(string str)
        {
            return str == "0";
        }

        /// <summary>
        /// Only enqueues the job and never runs it; backThreadFunc picks it up later. The lock is
        /// the same one the consumer takes, so adding and removing jobs cannot interleave.
        /// </summary>
        private void runInBackground(TBackFn fn)
        {
            lock (m_lock_obj_of_back_fn_queue)
            {
                m_back_fn_queue.Enqueue(fn);
            }
        }
        private readonly object m_lock_obj_of_back_fn_queue = new object();
        private Queue<TBackFn> m_back_fn_queue = new Queue<TBackFn>();
        protected Thread m_back_thread = null;

        /// <summary>
        /// Stays true until the item-list job queued by initGrid has finished its UI update.
        /// </summary>
        protected bool m_is_loading = true;
        protected FrmTestLoading frmLoading = new FrmTestLoading();
        /// <summary>
        /// Endless consumer loop for the job queue. It takes at most one job per pass, so jobs run
        /// strictly in the order they were queued and never overlap.
        /// </summary>
        protected void backThreadFunc()
        {
            const int idleMilliseconds = 100;
            while (true)
            {
                TBackFn fn = null;

                lock (m_lock_obj_of_back_fn_queue)
                {
                    if (m_back_fn_queue.Count > 0)
                    {
                        fn = m_back_fn_queue.Dequeue();
                    }
                }

                if (fn != null)
                {
                    // The job runs outside the lock, so runInBackground can keep enqueuing while
                    // it awaits. GetResult blocks this thread until the job's Task completes, so
                    // the next job cannot start early.
                    fn().GetAwaiter().GetResult();
                }

                // Sleeps after every pass, including passes that ran a job. An idle queue is
                // polled every 100 ms, and queued jobs start at least 100 ms apart.
                Thread.Sleep(idleMilliseconds);
            }
        }

        /// <summary>
        /// Sets up the three drop-down grids. For each one it reads the column JSON from
        /// Commons.ini, or uses built-in columns, then attaches a search handler. Loading the bill
        /// and item lists is queued to the background thread.
        /// </summary>
        private void initGrid()
        {
            List<HZH_Controls.Controls.DataGridViewColumnEntity> source = new List<HZH_Controls.Controls.DataGridViewColumnEntity>();
            string cols = Commons.ini.readIni("billColstr", "");
            // An empty value or the literal text "null" skips deserializing and goes straight to
            // the built-in columns.
            if (cols != "" && cols != "null")
            {
                try
                {
                    // If parsing throws, the assignment never happens and source stays the empty
                    // list it started as, so the catch block only has to append the default
                    // columns.
                    source = JsonConvert.DeserializeObject<List<HZH_Controls.Controls.DataGridViewColumnEntity>>(cols);
                }
                catch (Exception)
                {
                    source.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "billCode", HeadText = "编号", Width = 120, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "companyname", HeadText = "公司", Width = 160, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "remark", HeadText = "备注", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                }
            }
            else
            {
                source.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "billCode", HeadText = "编号", Width = 120, WidthType = System.Windows.Forms.SizeType.Absolute });
                source.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "companyname", HeadText = "公司", Width = 160, WidthType = System.Windows.Forms.SizeType.Absolute });
                source.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "remark", HeadText = "备注", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
            }

            frmLoading.CurrentMsg = new KeyValuePair<int, string>(30, "正在初始化配置...");
            this.ucBillCode.GridColumns = source;

            // The first background job. It loads every bill code (empty filter) and moves the
            // loading message from 40 to 50.
            runInBackground(async () =>
            {
                frmLoading.CurrentMsg = new KeyValuePair<int, string>(40, "正在获取单号...");
                List<Bill> lstSourceGrid = await Commons.getBillCode("");
                // The grid is assigned on the UI thread. Invoke waits for that assignment to
                // finish before the job continues.
                this.Invoke(new Action(() =>
                {
                    this.ucBillCode.GridDataSource = lstSourceGrid.ConvertAll(s => (object)s);
                }));
                frmLoading.CurrentMsg = new KeyValuePair<int, string>(50, "已获取单号...");
            });
            // Typing in the bill box re-queries the server with the typed text, through
            // getBillCode.
            this.ucBillCode.KeyItemSearch += getBillCode;

            List<HZH_Controls.Controls.DataGridViewColumnEntity > source4 =new List<HZH_Controls.Controls.DataGridViewColumnEntity>();
            string cols4 = Commons.ini.readIni("detailColstr", "");
            if (cols4 != "" && cols4 != "null")
            {
                try
                {
                    source4 = JsonConvert.DeserializeObject<List<HZH_Controls.Controls.DataGridViewColumnEntity>>(cols4);
                }
                catch (Exception)
                {
                    // The two id columns have zero width, so the rows carry the ids without
                    // showing them.
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "billDetailId", HeadText = "编号", Width = 0, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemId", HeadText = "编号", Width = 0, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemcode", HeadText = "编号", Width = 120, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemname", HeadText = "品名", Width = 160, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "productionColor", HeadText = "颜色", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "productionSN", HeadText = "缸号", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "backitem1", HeadText = "款号", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "remark", HeadText = "备注", Width = 300, WidthType = System.Windows.Forms.SizeType.Absolute });
                }
            }
            else
            {
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "billDetailId", HeadText = "编号", Width = 0, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemId", HeadText = "编号", Width = 0, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemcode", HeadText = "编号", Width = 120, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemname", HeadText = "品名", Width = 160, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "productionColor", HeadText = "颜色", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "productionSN", HeadText = "缸号", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "backitem1", HeadText = "款号", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                source4.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "remark", HeadText = "备注", Width = 300, WidthType = System.Windows.Forms.SizeType.Absolute });
            }
            this.ucBillDetail.GridColumns = source4;
            // Unlike the other two grids, a search here never queries the server; detailListQuery
            // hands back whatever list is already loaded.
            this.ucBillDetail.KeyItemSearch += detailListQuery;

            List<HZH_Controls.Controls.DataGridViewColumnEntity> source1 = new List<HZH_Controls.Controls.DataGridViewColumnEntity>();
            string cols2 = Commons.ini.readIni("itemColstr", "");
            if (cols2 != "" && cols2 != "null")
            {
                try
                {
                    source1 = JsonConvert.DeserializeObject<List<HZH_Controls.Controls.DataGridViewColumnEntity>>(cols2);
                }
                catch (Exception)
                {
                    source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemcode", HeadText = "编号", Width = 120, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemname", HeadText = "品名", Width = 160, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemspec", HeadText = "规格", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "item9", HeadText = "颜色", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                    source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "item10", HeadText = "款号", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                }
            }
            else
            {
                source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemcode", HeadText = "编号", Width = 120, WidthType = System.Windows.Forms.SizeType.Absolute });
                source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemname", HeadText = "品名", Width = 160, WidthType = System.Windows.Forms.SizeType.Absolute });
                source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "itemspec", HeadText = "规格", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "item9", HeadText = "颜色", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
                source1.Add(new HZH_Controls.Controls.DataGridViewColumnEntity() { DataField = "item10", HeadText = "款号", Width = 100, WidthType = System.Windows.Forms.SizeType.Absolute });
            }
            this.ucItem8.GridColumns = source1;

            // Queued after the bill-code job, so it runs second. m_is_loading turns false only
            // after the item grid is filled and a further 100 ms pause.
            runInBackground(async () =>
            {
                frmLoading.CurrentMsg = new KeyValuePair<int, string>(80, "正在获取品名...");
                List<Item> lsItemlist = await Commons.itemListQuery("");
                Invoke(new Action(() =>
                {
                    this.ucItem8.GridDataSource = lsItemlist.ConvertAll(s => (object)s);
                    frmLoading.CurrentMsg = new KeyValuePair<int, string>(100, "已获取品名...");
                }));
                Thread.Sleep(100);
                m_is_loading = false;
            });
            this.ucItem8.KeyItemSearch += itemListQuery;

            // Fills the label-template menus after the grid setup.
            getLocalFiles();
            this.checkDetailGrid1.AutoGenerateColumns = false;
        }

        /// <summary>
        /// Ignores e.strText and returns the current data source unchanged. There is no await
        /// inside, so the Task is already complete when it returns.
        /// </summary>
        public async Task detailListQuery(object sender, EventArgsOfItemSearch e)
        {
            e.result = this.ucBillDetail.GridDataSource;
        }
        /// <summary>
        /// Queries items on the server with the typed text and boxes each Item as object, because
        /// the grid takes a List of object.
        /// </summary>
        public async Task itemListQuery(object sender, EventArgsOfItemSearch e)
        {
            List<Item> lsItemlist = await Commons.itemListQuery(e.strText);
            e.result = lsItemlist.ConvertAll(s => (object)s);
        }
        /// <summary>
        /// Same pattern as itemListQuery, but for bill codes.
        /// </summary>
        public async Task getBillCode(object sender, EventArgsOfItemSearch e)
        {
            List<Bill> lsItemlist = await Commons.getBillCode(e.strText);
            e.result = lsItemlist.ConvertAll(s => (object)s);
        }


        /// <summary>
        /// Both print drop-downs get the same entries, built by ini.SortFiles from a subfolder of
        /// the current directory.
        /// </summary>
        private void getLocalFiles()
        {
            ucPrintBtn.Btns = ini.SortFiles(Environment.CurrentDirectory + "\\打印\\唛头");
            ucPrintBtn2.Btns = ini.SortFiles(Environment.CurrentDirectory + "\\打印\\唛头");
        }

        List<byte> okList = new List<byte>();

        /// <summary>
        /// Rebuilds the defect buttons from the comma-separated bugs entry in touch.ini, laying
        /// them out in columns inside ucPanelBugs.
        /// </summary>
        public void createList()
        {
            // Clearing first means a repeated call replaces the buttons instead of stacking a
            // second set.
            ucPanelBugs.Controls.Clear();
            var bugs = ini.readIni("bugs");
            var splits = bugs.Split(',');
            int row = 0;
            int panelLeft = ucPanelBugs.Left;
            // Number of buttons per column. For example, a panel 480 px high gives (480 - 40) / 44
            // = 10 rows, so button i goes in column i / 10. A panel shorter than 84 px gives 0
            // rows, and the later i / rows then divides by zero.
            int rows = (ucPanelBugs.Height - 40) / 44;
            for (int i = 0; i < splits.Length; i++)
            {
                UCBtnExt s = new UCBtnExt();
                s.lbl.AutoSize = true;
                // A panel at Left 0 gets the large layout: 22 pt font, 150 px buttons and 160 px
                // columns. Any other position gets 14 pt, 80 px and 84 px.
                s.BtnFont = new Font(s.Font.FontFamily, panelLeft == 0 ? 22 : 14);
                // An entry such as "A_3_x" gives text "A", Tag "3" and tips "x". A plain "A", or
                // one whose only underscore is its first character, gives Tag "0" and tips "0".
                if (splits[i].IndexOf('_') > 0)
                {
                    s.BtnText = splits[i].Split('_')[0];
                    s.Tag = splits[i].Split('_')[1];
                    s.TipsText = splits[i].Split('_')[2];
                }
                else
                {
                    s.BtnText = splits[i];
                    s.Tag = "0";
                    s.TipsText = "0";
                }
                // The row counter wraps after that many rows, matching the column index i / rows, so
                // each column fills from the top down.
                if (row == rows)
                {
                    row = 0;
                }
                s.Size = new Size(panelLeft == 0 ? 150 : 80, 40);
                // Rows are placed 42 px apart while their number is computed with 44 px a row, so the
                // buttons fit inside the panel height with some room to spare.
                s.Location = new Point(15 + (panelLeft == 0 ? 160 : 84) * (i / rows), 40 + row * 42);
                // Every defect button shares but_Click, which receives the clicked button as
                // sender along with its Tag and TipsText.
                s.BtnClick += but_Click;
                ucPanelBugs.Controls.Add(s);
                row++;
            }
        }
        /// <summary>
        /// Builds one button per comma-separated option stored under the given ini key. The buttons
        /// go into ucSelPanel2, while the number of rows per column is measured from ucSelPanel's
        /// height.
        /// </summary>
        public void createSelPanel(string name)
        {
            ucSelPanel2.Controls.Clear();
            // Layout is suspended only while the buttons are added, so the panel lays them out
            // once, at ResumeLayout.
            ucSelPanel2.SuspendLayout();
            var options = ini.readIni(name);
            var splits = options.Split(',');
            int row = 0;

            int rows = (ucSelPanel.Height - 40) / 44;
            for (int i = 0; i < splits.Length; i++)
            {
                UCBtnExt s = new UCBtnExt();
                if (splits[i].IndexOf('_') > 0)
                {
                    s.BtnText = splits[i].Split('_')[0];
                    // The Tag holds the button itself, and the middle field of an underscore entry
                    // is not used here.
                    s.Tag = s;
                    s.TipsText = splits[i].Split('_')[2];
                }
                else
                {
                    s.BtnText = splits[i];
                    s.Tag = s;
                    s.TipsText = "0";
                }
                if (row == rows)
                {
                    row = 0;
                }
                s.Size = new Size(79, 40);
                // Rows start at 10 px rather than 40 px. With rows = 10, option 12 lands in column
                // 1, row 2, at (98, 94).
                s.Location = new Point(15 + 83 * (i / rows), 10 + row * 42);
                // The lambda captures name, so the click handler knows which ini list the pressed
                // option came from.
                s.BtnClick += (sender, e) => selPanelBut_Click(sender, e, name);
                ucSelPanel2.Controls.Add(s);
                row++;
            }
            ucSelPanel2.ResumeLayout();
        }
        /// <summary>
        /// Called when an item is chosen in ucItem8. It copies the item's fields into the entry
        /// boxes, optionally fetches a new check code, and then runs the ucBtnExt3 click action.
        /// </summary>
        private async void ucItem8_SelectedChangedEvent(object sender, EventArgs e)
        {
            // The chosen Item arrives as sender, not the control, so the cast throws if anything
            // else is passed.
            Item item = (Item)sender;
            this.ucItem8.TextValue = item.itemname;
            this.ucItem8.Tag = item.itemid;
            ucItem9.InputText = item.item9;
            ucItem2.InputText = item.item10;
            ucItem1.InputText = item.item2;
            ucItem7.InputText = item.item3;
            ucItem10.InputText = item.item5;
            // The bill box shows the item's pinyin, and its Tag copies that same text.
            this.ucBillCode.TextValue = item.pinyin;
            this.ucBillCode.Tag = this.ucBillCode.TextValue;
            ucRemark.InputText = item.remark;
            ucItem11.InputText = item.itembarcode;
            // Only a codeDESC value of 0 fetches the next code. The default "1" leaves ucCheckCode
            // alone, and non-numeric text makes Convert.ToInt32 throw.
            if (Convert.ToInt32(ini.readIni("codeDESC", "1")) == 0)
            {
                this.ucCheckCode.InputText = await nextPibuCode();
            }
            // Runs after the await above, so the ucBtnExt3 action already sees the new check code.
            // The null arguments act as a simulated click.
            ucBtnExt3_BtnClick(null, null);
        }
    }
}
