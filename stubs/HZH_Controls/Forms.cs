// Stand-in for the HZH_Controls WinForms library, which is not served here: the forms that the
// touch program opens, built from plain WinForms controls.
using HZH_Controls.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace HZH_Controls.Forms
{
    /// <summary>A form with a title bar across its top.</summary>
    public class FrmWithTitle : Form
    {
        private readonly Label lblTitle = new Label { Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.FromArgb(255, 77, 59), ForeColor = Color.White, Font = new Font("Microsoft YaHei", 14F) };

        public FrmWithTitle()
        {
            Controls.Add(lblTitle);
        }

        /// <summary>Keeps the title the first to dock, so it stays across the top.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != lblTitle)
                lblTitle.SendToBack();
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; Text = value; }
        }
    }

    /// <summary>A modal message box with OK and, when asked for, Cancel.</summary>
    public class FrmDialog : Form
    {
        private FrmDialog(string message, string title, bool showCancel, bool showClose, bool enterClose)
        {
            Text = title;
            FormBorderStyle = showClose ? FormBorderStyle.FixedDialog : FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 190);
            BackColor = Color.White;
            Controls.Add(new Label { Text = title, Dock = DockStyle.Top, Height = 40, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Font.FontFamily, 14F) });
            Controls.Add(new Label { Text = message, Location = new Point(20, 50), Size = new Size(380, 70), Font = new Font(Font.FontFamily, 12F) });
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Size = new Size(120, 44), Location = new Point(showCancel ? 280 : 150, 130) };
            Controls.Add(ok);
            if (enterClose)
                AcceptButton = ok;
            if (showCancel)
            {
                var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Size = new Size(120, 44), Location = new Point(20, 130) };
                Controls.Add(cancel);
                CancelButton = cancel;
            }
        }

        public static DialogResult ShowDialog(IWin32Window owner, string message, string title = "提示", bool showCancel = false,
            bool showMask = true, bool showClose = false, bool enterClose = true)
        {
            using (var dialog = new FrmDialog(message, title, showCancel, showClose, enterClose))
                return owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
        }
    }

    /// <summary>A short notice at the foot of its owner that closes itself after a few seconds.</summary>
    public class FrmTips : Form
    {
        private readonly System.Windows.Forms.Timer closeTimer = new System.Windows.Forms.Timer { Interval = 3000 };

        private FrmTips(string text, Color color)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(300, 50);
            BackColor = color;
            Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(Font.FontFamily, 12F) });
            // A form that a modal window disables does not close: the timer tries again until it does.
            closeTimer.Tick += (sender, e) => { Close(); if (IsDisposed) closeTimer.Stop(); };
        }

        public static FrmTips ShowTipsSuccess(Form owner, string text)
        {
            var tips = new FrmTips(text, Color.FromArgb(82, 196, 26));
            if (owner != null)
                tips.Location = new Point(owner.Left + (owner.Width - tips.Width) / 2, owner.Bottom - tips.Height - 20);
            tips.Show(owner);
            tips.closeTimer.Start();
            return tips;
        }
    }

    /// <summary>
    /// A modal form that asks for one value per name; Values holds them in order. The program
    /// passes no patterns, lengths or required names, so those arguments are accepted and unused.
    /// </summary>
    public class FrmInputs : Form
    {
        private readonly List<TextBox> boxes = new List<TextBox>();

        public FrmInputs(string title, string[] inputNames, Dictionary<string, TextInputType> inputTypes = null, Dictionary<string, string> regexes = null,
            Dictionary<string, int> maxLengths = null, List<string> mustInputs = null, Dictionary<string, string> defaultValues = null)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 60 + inputNames.Length * 50 + 60);
            Controls.Add(new Label { Text = title, Location = new Point(10, 10), Size = new Size(400, 30), Font = new Font(Font.FontFamily, 14F) });
            for (int i = 0; i < inputNames.Length; i++)
            {
                string name = inputNames[i];
                Controls.Add(new Label { Text = name, Location = new Point(10, 60 + i * 50), Size = new Size(120, 30) });
                var box = new TextBox { Location = new Point(140, 56 + i * 50), Size = new Size(260, 30), Font = new Font(Font.FontFamily, 14F) };
                string value;
                if (defaultValues != null && defaultValues.TryGetValue(name, out value))
                    box.Text = value;
                TextInputType type;
                if (inputTypes != null && inputTypes.TryGetValue(name, out type) && type == TextInputType.Number)
                    box.KeyPress += (sender, e) => e.Handled = !(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar) || e.KeyChar == '.' || e.KeyChar == '-');
                boxes.Add(box);
                Controls.Add(box);
            }
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Size = new Size(120, 44), Location = new Point(280, ClientSize.Height - 54) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Size = new Size(120, 44), Location = new Point(20, ClientSize.Height - 54) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string[] Values
        {
            get { return boxes.ConvertAll(b => b.Text).ToArray(); }
        }
    }

    /// <summary>
    /// A modal progress form: when shown it runs BackgroundWorkAction on a worker thread and
    /// closes when the action returns. CurrentMsg reports progress to ShowProgress.
    /// </summary>
    public class FrmLoading : Form
    {
        public FrmLoading()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }

        public Action BackgroundWorkAction { get; set; }

        public KeyValuePair<int, string> CurrentMsg
        {
            set { ShowProgress(value.Value, value.Key); }
        }

        protected virtual void ShowProgress(string text, int percent)
        {
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var worker = new Thread(() =>
            {
                BackgroundWorkAction?.Invoke();
                BeginInvoke(new Action(() => { DialogResult = DialogResult.OK; Close(); }));
            });
            worker.IsBackground = true;
            worker.Start();
        }
    }
}
