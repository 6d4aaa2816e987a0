// Stand-in for the HZH_Controls WinForms library, which is not served here: the helper types that
// the touch program calls, with plain WinForms behaviour.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace HZH_Controls
{
    /// <summary>What a field of FrmInputs accepts.</summary>
    public enum TextInputType
    {
        NotControl,
        Number
    }

    public static class ControlHelper
    {
        /// <summary>
        /// Runs func on a worker thread, then callback (when given) on the control's thread.
        /// The splash arguments are accepted; no splash is drawn.
        /// </summary>
        public static void ThreadRunExt(Form owner, Action func, Action<object> callback, Control control,
            bool showSplash = true, string splashMessage = null, int splashDelay = 200)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                func();
                if (callback != null)
                    ThreadInvokerControl(control, () => callback(null));
            });
        }

        /// <summary>Runs action on the thread that owns control.</summary>
        public static void ThreadInvokerControl(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else
                action();
        }
    }
}

namespace HZH_Controls.Controls
{
    /// <summary>One column of a UCComboxGrid drop-down list.</summary>
    public class DataGridViewColumnEntity
    {
        public string DataField { get; set; }

        public string HeadText { get; set; }

        public int Width { get; set; }

        public SizeType WidthType { get; set; }

        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleCenter;
    }
}
