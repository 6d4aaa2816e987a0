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

        /// <summary>A tap on a bound grid's new-row leaves no row chosen or current: entering it would ask the list for a new item, which a JArray cannot make.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int rowIndex = HitTest(e.X, e.Y).RowIndex;
            if (DataSource != null && rowIndex >= 0 && rowIndex == NewRowIndex)
                CurrentCell = null;
            else
                base.OnMouseDown(e);
        }

        /// <summary>Down or Enter (a scanner's too) on a bound grid's last row keeps that row current: the new-row below it would ask the list for a new item.</summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            Keys key = e.KeyData & Keys.KeyCode;
            if (DataSource != null && (key == Keys.Down || key == Keys.Return) && CurrentCellAddress.Y == NewRowIndex - 1)
                return true;
            return base.ProcessDataGridViewKey(e);
        }

        protected override DataGridViewRowCollection CreateRowsInstance()
        {
            return new BoundRowCollection(this);
        }

        /// <summary>Rows.Remove on a bound grid takes the row's item out of the list, and the grid follows the list.</summary>
        private class BoundRowCollection : DataGridViewRowCollection
        {
            public BoundRowCollection(DataGridView grid) : base(grid)
            {
            }

            public override void Remove(DataGridViewRow row)
            {
                DataGridView grid = DataGridView;
                if (grid.DataSource == null)
                {
                    base.Remove(row);
                    return;
                }
                // The current cell would move onto the new-row, which asks the list for a new item.
                if (grid.CurrentCell != null && grid.CurrentCell.RowIndex == row.Index)
                    grid.CurrentCell = null;
                ((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).RemoveAt(row.Index);
            }
        }
    }
}
