/*
 * Shows a small fixed-size dialog that takes a masked password. OK and Cancel close it with their
 * DialogResult, and Enter and Esc press them. The caller reads the entry through getPass after the
 * dialog returns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    /// <summary>Asks for the settings password.</summary>
    public class FrmPass : Form
    {
        /// <summary>
        /// Every typed character shows as an asterisk, but Text still holds the real characters.
        /// </summary>
        private readonly TextBox txtPass = new TextBox { PasswordChar = '*', Location = new Point(20, 50), Size = new Size(300, 30) };

        public FrmPass()
        {
            Text = "密码";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 150);
            // Keeps the form's default font family but sets it to 12 points; the child controls
            // inherit it.
            Font = new Font(Font.FontFamily, 12F);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(200, 95), Size = new Size(120, 44) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(20, 95), Size = new Size(120, 44) };
            Controls.AddRange(new Control[] { new Label { Text = "请输入密码", Location = new Point(20, 15), AutoSize = true }, txtPass, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Returns the text exactly as typed, untrimmed, and empty if nothing was entered.
        /// </summary>
        public string getPass()
        {
            return txtPass.Text;
        }
    }
}
