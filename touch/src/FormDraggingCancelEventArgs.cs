/*
 * Carries the data of a drag on a form: the dragged control, which is null when the form itself
 * moves, the mouse position, and whether the drag began in the client area or the title bar.
 * Because it inherits CancelEventArgs, a handler can set Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    /// <summary>
    /// 为FormDragging的Dragging事件提供数据.
    /// </summary>
    public class FormDraggingCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// 获取被拖动的控件，若为null则Form处于拖动状态.
        /// </summary>
        public Control Control { get; }

        /// <summary>
        /// 获取拖动事件的鼠标坐标.
        /// </summary>
        public Point MousePosition { get; }

        /// <summary>
        /// 获取是否客户端区域拖动或标题栏区域拖动.
        /// </summary>
        public bool IsClientArea { get; }

        /// <summary>
        /// 初始化FormDraggingCancelEventArgs类的新实例，并指定被拖动的控件、拖动鼠标坐标和是否客户端区域拖动.
        /// </summary>
        /// <param name="c">被拖动的控件.</param>
        /// <param name="point">拖动鼠标坐标.</param>
        /// <param name="isClientArea">是否客户端区域拖动或标题栏区域拖动.</param>
        public FormDraggingCancelEventArgs(Control c, Point point, bool isClientArea)
        {
            // All three values are set only here and have no setters, so a handler reads them and
            // cannot change them.
            Control = c;
            MousePosition = point;
            IsClientArea = isClientArea;
        }
    }
}
