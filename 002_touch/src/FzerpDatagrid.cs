using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    /// <summary>The program's grid: whole rows selected, large rows for a touch screen.</summary>
    public class FzerpDatagrid : DataGridView
    {
        /// <summary>Sets the touch look once the form has built its columns.</summary>
        public void InitAfterConstructor()
        {
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersVisible = false;
            AllowUserToResizeRows = false;
            BackgroundColor = Color.White;
            RowTemplate.Height = 36;
            ColumnHeadersHeight = 36;
        }
    }
}
