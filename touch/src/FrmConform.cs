/*
 * Shows a modal confirmation form with the fields to be saved. The caller fills the public inputs
 * and width, shows the dialog and reads the values back when OK is returned. Editing the length or
 * weight, and showing the form, recomputes a line of derived figures under the inputs. OK and
 * Cancel close the dialog through their DialogResult, and the form also maps them to the Enter and
 * Escape keys.
 */
using HZH_Controls.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
using touch.tools;

namespace touch
{
    /// <summary>
    /// The confirm dialog of a save: the length and weight to save, their corrections, the
    /// number of labels to print and the ratio; OK saves, Cancel goes back.
    /// </summary>
    public class FrmConform : Form
    {
        /// <summary>
        /// The fields are public so the caller can fill them before showing the dialog and read
        /// them afterwards.
        /// </summary>
        public UCTextBoxEx ucOncount2 = new UCTextBoxEx { LabInput = "数量", Location = new Point(10, 10), Size = new Size(300, 42) };
        public UCTextBoxEx ucCutCount2 = new UCTextBoxEx { LabInput = "重量", Location = new Point(10, 60), Size = new Size(300, 42) };
        public UCNumTextBox ucPatchCount22 = new UCNumTextBox { Location = new Point(420, 10) };
        public UCNumTextBox ucPatchCount33 = new UCNumTextBox { Location = new Point(420, 60) };
        public UCNumTextBox ucPrintNum = new UCNumTextBox { Location = new Point(420, 110) };
        public UCTextBoxEx ucTextBili = new UCTextBoxEx { LabInput = "系数", Location = new Point(10, 110), Size = new Size(300, 42) };
        public CheckBox isDingma = new CheckBox { Text = "定码", Location = new Point(10, 160), AutoSize = true };
        public CheckBox ucKeep = new CheckBox { Text = "保持数量", Location = new Point(120, 160), AutoSize = true };
        private readonly Label labInfo = new Label { Location = new Point(10, 195), Size = new Size(560, 30) };

        public FrmConform()
        {
            Text = "确认保存";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(580, 300);
            Font = new Font(Font.FontFamily, 12F);
            Controls.Add(new Label { Text = "数量加减", Location = new Point(320, 18), AutoSize = true });
            Controls.Add(new Label { Text = "重量加减", Location = new Point(320, 68), AutoSize = true });
            Controls.Add(new Label { Text = "打印张数", Location = new Point(320, 118), AutoSize = true });
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(420, 235), Size = new Size(140, 50) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(10, 235), Size = new Size(140, 50) };
            Controls.AddRange(new Control[] { ucOncount2, ucCutCount2, ucPatchCount22, ucPatchCount33, ucPrintNum, ucTextBili, isDingma, ucKeep, labInfo, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ucCutCount2.TextChanged += ucCutCount2_TextChanged;
            ucOncount2.TextChanged += ucCutCount2_TextChanged;
        }

        /// <summary>
        /// The caller usually sets the inputs and width before showing the form, and setting width
        /// triggers nothing, so the figures are computed once here.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ucCutCount2_TextChanged(this, e);
        }

        /// <summary>The width of the fabric in cm, for the weight per square metre.</summary>
        public string width { get; set; }

        /// <summary>Shows the weight per metre and, with a width, per square metre.</summary>
        public void ucCutCount2_TextChanged(object sender, EventArgs e)
        {
            // The ×1000 with g labels takes the weight in kilograms and the length in metres. For
            // length 50 and weight 10 the weight per metre is 10×1000/50 = 200 g/m.
            double length = Utils.toDouble(ucOncount2.InputText);
            double weight = Utils.toDouble(ucCutCount2.InputText);
            double widthCm = Utils.toDouble(width);
            // A length of zero or less clears the line instead of dividing by it.
            if (length <= 0)
            {
                labInfo.Text = "";
                return;
            }
            labInfo.Text = "米重:" + Math.Round(weight * 1000 / length, 1) + "g/m";
            // The width is turned from cm to m for the area. With width 150 the area is 50×1.5 =
            // 75 m², so the weight per square metre is 10000/75 ≈ 133.3 g/m². Without a positive
            // width this part is left off.
            if (widthCm > 0)
                labInfo.Text += "  克重:" + Math.Round(weight * 1000 / (length * widthCm / 100), 1) + "g/m²";
        }
    }
}
