using System;
using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    /// <summary>
    /// The keypad of the 4-point scores: a click on a score raises NumClick with its label, whose
    /// Text is the score and whose Tag the defect count (bugNum). checkDetail is the defect the
    /// score is for.
    /// </summary>
    public class UCKeyBorderNum4 : UserControl
    {
        public UCKeyBorderNum4()
        {
            Size = new Size(420, 90);
            BackColor = Color.FromArgb(255, 240, 200);
            for (int score = 1; score <= 4; score++)
            {
                var label = new Label { Text = score.ToString(), Location = new Point(10 + (score - 1) * 102, 10), Size = new Size(94, 70), TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.FromArgb(255, 77, 59), ForeColor = Color.White, Font = new Font(Font.FontFamily, 24F) };
                label.Click += (sender, e) =>
                {
                    label.Tag = bugNum.ToString("0");
                    NumClick?.Invoke(label, e);
                };
                Controls.Add(label);
            }
        }

        public event EventHandler NumClick;

        public decimal bugNum { get; set; } = 1;

        public object checkDetail { get; set; }
    }
}
