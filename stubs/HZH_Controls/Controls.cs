// Stand-in for the HZH_Controls WinForms library, which is not served here: the touch-screen
// controls that the touch program places on its forms, built from plain WinForms controls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HZH_Controls.Controls
{
    /// <summary>Base of the library's controls: a user control filled with FillColor.</summary>
    public class UCControlBase : UserControl
    {
        public Color FillColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }
    }

    /// <summary>A touch button: a centred label; a click anywhere on it raises BtnClick.</summary>
    public class UCBtnExt : UCControlBase
    {
        public Label lbl = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly ToolTip tips = new ToolTip();
        private string tipsText = "";

        public UCBtnExt()
        {
            FillColor = Color.FromArgb(255, 77, 59);
            ForeColor = Color.White;
            Size = new Size(184, 60);
            lbl.Click += (sender, e) => OnClick(e);
            Controls.Add(lbl);
        }

        public event EventHandler BtnClick;

        public string BtnText
        {
            get { return lbl.Text; }
            set { lbl.Text = value; }
        }

        public Font BtnFont
        {
            get { return lbl.Font; }
            set { lbl.Font = value; }
        }

        public string TipsText
        {
            get { return tipsText; }
            set { tipsText = value; tips.SetToolTip(lbl, value == "0" ? "" : value); }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Enabled)
                OnBtnClick(e);
        }

        protected virtual void OnBtnClick(EventArgs e)
        {
            RaiseBtnClick(this, e);
        }

        protected void RaiseBtnClick(object sender, EventArgs e)
        {
            BtnClick?.Invoke(sender, e);
        }
    }

    /// <summary>A button of the image kind; here drawn like UCBtnExt.</summary>
    public class UCBtnImg : UCBtnExt
    {
    }

    /// <summary>A button that opens a list of Btns; choosing one raises BtnClick with its name as sender.</summary>
    public class UCDropDownBtn : UCBtnExt
    {
        private readonly ContextMenuStrip menu = new ContextMenuStrip();
        private string[] btns = new string[0];

        public string[] Btns
        {
            get { return btns; }
            set
            {
                btns = value ?? new string[0];
                menu.Items.Clear();
                foreach (string name in btns)
                    menu.Items.Add(name, null, (sender, e) => RaiseBtnClick(((ToolStripItem)sender).Text, e));
            }
        }

        protected override void OnBtnClick(EventArgs e)
        {
            menu.Show(this, new Point(0, Height));
        }
    }

    /// <summary>A button in the shape of an arrow pointing right.</summary>
    public class UCArrow : UCBtnExt
    {
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            int w = Width, h = Height, tip = Math.Min(h / 2, w / 3);
            var path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddPolygon(new[] { new Point(0, 0), new Point(w - tip, 0), new Point(w, h / 2), new Point(w - tip, h), new Point(0, h) });
            Region = new Region(path);
        }
    }

    /// <summary>A thin vertical line.</summary>
    public class UCSplitLine_V : Control
    {
        public UCSplitLine_V()
        {
            BackColor = Color.FromArgb(232, 232, 232);
            Width = 1;
        }
    }

    /// <summary>A digital read-out that shows Value in large LED-coloured digits.</summary>
    public class UCLEDNums : Control
    {
        private string value = "";

        public UCLEDNums()
        {
            BackColor = Color.Black;
            ForeColor = Color.Lime;
            DoubleBuffered = true;
        }

        public string Value
        {
            get { return value; }
            set { this.value = value ?? ""; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var font = new Font(FontFamily.GenericMonospace, Math.Max(8, Height * 0.55f), FontStyle.Bold, GraphicsUnit.Pixel))
            using (var brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(value, font, brush, ClientRectangle, new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center });
        }
    }

    /// <summary>A number box with minus and plus buttons.</summary>
    public class UCNumTextBox : UserControl
    {
        private readonly TextBox txtNum = new TextBox { Dock = DockStyle.Fill, TextAlign = HorizontalAlignment.Center, Text = "0" };

        public UCNumTextBox()
        {
            Size = new Size(150, 36);
            var minus = new Button { Text = "-", Dock = DockStyle.Left, Width = 36 };
            var plus = new Button { Text = "+", Dock = DockStyle.Right, Width = 36 };
            minus.Click += (sender, e) => Num = Num - 1;
            plus.Click += (sender, e) => Num = Num + 1;
            Controls.Add(txtNum);
            Controls.Add(minus);
            Controls.Add(plus);
        }

        public decimal Num
        {
            get { decimal d; return decimal.TryParse(txtNum.Text, out d) ? d : 0; }
            set { txtNum.Text = value.ToString(); }
        }
    }

    /// <summary>A radio button; checking one unchecks the others of its GroupName in the same parent.</summary>
    public class UCRadioButton : UCControlBase
    {
        private readonly Label lbl = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private bool isChecked;
        private string textValue = "";

        public UCRadioButton()
        {
            Size = new Size(100, 30);
            lbl.Click += (sender, e) => Checked = true;
            Controls.Add(lbl);
            ShowText();
        }

        public string GroupName { get; set; }

        public string TextValue
        {
            get { return textValue; }
            set { textValue = value; ShowText(); }
        }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                ShowText();
                if (value && Parent != null)
                    foreach (Control c in Parent.Controls)
                        if (c != this && c is UCRadioButton && ((UCRadioButton)c).GroupName == GroupName)
                            ((UCRadioButton)c).Checked = false;
            }
        }

        private void ShowText()
        {
            lbl.Text = (isChecked ? "◉ " : "○ ") + textValue;
        }
    }

    /// <summary>A panel with its title painted across the top; child controls are left to the caller.</summary>
    public class UCPanelTitle : Panel
    {
        private string title = "";

        public UCPanelTitle()
        {
            BackColor = Color.White;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public string Title
        {
            get { return title; }
            set { title = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var band = new SolidBrush(Color.FromArgb(255, 77, 59)))
                e.Graphics.FillRectangle(band, 0, 0, Width, 32);
            TextRenderer.DrawText(e.Graphics, title, Font, new Rectangle(8, 0, Width - 16, 32), Color.White, TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>A line of text that scrolls from right to left when it is wider than the control.</summary>
    public class UCRollText : UserControl
    {
        private readonly Timer rollTimer = new Timer { Interval = 50 };
        private int offset;

        public UCRollText()
        {
            DoubleBuffered = true;
            rollTimer.Tick += (sender, e) => { offset += 2; Invalidate(); };
            rollTimer.Start();
        }

        [System.ComponentModel.Browsable(true)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; offset = 0; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int textWidth = TextRenderer.MeasureText(Text, Font).Width;
            int x = textWidth <= Width ? 0 : Width - offset % (Width + textWidth);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Point(x, (Height - Font.Height) / 2), ForeColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                rollTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A captioned text box (caption LabInput, text InputText) with optional search, keyboard and
    /// clear buttons on its right.
    /// </summary>
    public class UCTextBoxEx : UCControlBase
    {
        public TextBox txtInput = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        private readonly Label lblInput = new Label { Dock = DockStyle.Left, TextAlign = ContentAlignment.MiddleRight, AutoSize = false, Width = 80 };
        private readonly Button btnSearch = new Button { Dock = DockStyle.Right, Width = 44, Text = "搜", Visible = false };
        private readonly Button btnKeyboard = new Button { Dock = DockStyle.Right, Width = 44, Text = "⌨", Visible = false };
        private readonly Button btnClear = new Button { Dock = DockStyle.Right, Width = 36, Text = "×", Visible = false };
        private bool suppressKeyboard;

        public UCTextBoxEx()
        {
            Size = new Size(250, 42);
            var box = new Panel { Dock = DockStyle.Fill, Padding = new Padding(2, 6, 2, 2) };
            box.Controls.Add(txtInput);
            Controls.Add(box);
            Controls.Add(btnClear);
            Controls.Add(btnKeyboard);
            Controls.Add(btnSearch);
            Controls.Add(lblInput);
            txtInput.TextChanged += (sender, e) => OnTextChanged(e);
            btnSearch.Click += (sender, e) => SearchClick?.Invoke(this, e);
            btnClear.Click += (sender, e) => txtInput.Clear();
            // The keyboard button here opens no on-screen keyboard, unlike HZH_Controls, whose
            // UCTextBoxEx pops one up; here it only focuses the text box and raises KeyboardClick.
            btnKeyboard.Click += (sender, e) =>
            {
                if (!suppressKeyboard)
                    txtInput.Focus();
                KeyboardClick?.Invoke(this, e);
            };
        }

        public event EventHandler SearchClick;

        public event EventHandler KeyboardClick;

        public string InputText
        {
            get { return txtInput.Text; }
            set { txtInput.Text = value ?? ""; }
        }

        public string LabInput
        {
            get { return lblInput.Text; }
            set { lblInput.Text = value; }
        }

        public bool IsShowSearchBtn
        {
            get { return btnSearch.Visible; }
            set { btnSearch.Visible = value; }
        }

        public bool IsShowKeyboard
        {
            get { return btnKeyboard.Visible; }
            set { btnKeyboard.Visible = value; }
        }

        public bool IsShowClearBtn
        {
            get { return btnClear.Visible; }
            set { btnClear.Visible = value; }
        }

        public bool Multiline
        {
            get { return txtInput.Multiline; }
            set { txtInput.Multiline = value; }
        }

        /// <summary>With true, the keyboard button only raises KeyboardClick and leaves the focus alone.</summary>
        public void SuppressDefaultKeyboardBehavior(bool suppress)
        {
            suppressKeyboard = suppress;
        }
    }
}
