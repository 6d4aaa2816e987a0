/*
 * Lets the user move the controls of a form by dragging them with the left mouse button. Setting
 * Enabled to true walks the form's control tree and attaches mouse handlers to every control. A
 * press picks the control to move and raises Dragging so a handler can cancel. Moves then shift
 * that control by the cursor's travel in screen coordinates, and a release ends the drag. The
 * handlers share the dragged control and the two starting points, and they check the enabled flag
 * on every event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    /// <summary>
    /// While Enabled, a control of Form can be dragged with the mouse to a new place. A control
    /// inside a user control moves the outermost user control; docked controls and the form's
    /// own children stay. Dragging is raised before a drag starts and can cancel it.
    /// </summary>
    public class FormDragging : Component
    {
        /// <summary>
        /// Controls that already carry the handlers, so enabling again does not subscribe a control
        /// twice.
        /// </summary>
        private readonly HashSet<Control> hooked = new HashSet<Control>();
        private bool enabled;
        /// <summary>
        /// The control being moved, or null when no drag is in progress; MouseUp on any hooked
        /// control clears it.
        /// </summary>
        private Control dragged;
        private Point startMouse;
        private Point startLocation;

        public FormDragging(IContainer container)
        {
            container.Add(this);
        }

        public event EventHandler<FormDraggingCancelEventArgs> Dragging;

        public Form Form { get; set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Disabling never removes the handlers, which instead test the flag. Controls
                // added after the last enable stay unhooked until Enabled is set to true again.
                enabled = value;
                if (value && Form != null)
                    hook(Form);
            }
        }

        /// <summary>
        /// Recurses into every child, so nested controls and the insides of user controls are
        /// hooked too.
        /// </summary>
        private void hook(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (hooked.Add(c))
                {
                    c.MouseDown += control_MouseDown;
                    c.MouseMove += control_MouseMove;
                    c.MouseUp += (sender, e) => dragged = null;
                }
                hook(c);
            }
        }

        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!enabled || e.Button != MouseButtons.Left)
                return;
            Control target = (Control)sender;
            // The loop keeps overwriting target as it climbs, so the outermost UserControl below
            // the form wins. A label in user control A, itself inside user control B, moves B.
            for (Control p = target; p != null && !(p is Form); p = p.Parent)
                if (p is UserControl)
                    target = p;
            if (target.Dock != DockStyle.None || target.Parent is Form)
                return;
            var args = new FormDraggingCancelEventArgs(target, Control.MousePosition, true);
            Dragging?.Invoke(this, args);
            if (args.Cancel)
                return;
            dragged = target;
            startMouse = Control.MousePosition;
            startLocation = target.Location;
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!enabled || dragged == null || e.Button != MouseButtons.Left)
                return;
            // Screen coordinates are used because the control moves under the cursor, so client
            // coordinates would drift. Starting at (50,40) with the mouse going from (300,200) to
            // (310,195) puts the control at (60,35).
            Point mouse = Control.MousePosition;
            dragged.Location = new Point(startLocation.X + mouse.X - startMouse.X, startLocation.Y + mouse.Y - startMouse.Y);
        }
    }
}
