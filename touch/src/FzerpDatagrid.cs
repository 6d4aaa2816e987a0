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

        /// <summary>No key (Down, Enter, PageDown, Ctrl+End...) or tap makes a bound grid's new-row current: entering it would ask the list for a new item, which a JArray cannot make. The current row stays; a key drops the selection, and the grid never counts the new-row among the selected rows.</summary>
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
        {
            if (DataSource != null && rowIndex >= 0 && rowIndex == NewRowIndex)
                return false;
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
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
                // The grid would move the current cell to the next row; where that is the new-row, it stays on the removed row.
                if (grid.CurrentCell != null && grid.CurrentCell.RowIndex == row.Index)
                    grid.CurrentCell = null;
                ((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).RemoveAt(row.Index);
            }
        }
    }
}
