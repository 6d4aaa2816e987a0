// Stand-in for the HZH_Controls WinForms library, which is not served here: the combo boxes whose
// drop-down is a grid of rows, searched as the user types.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HZH_Controls.Controls
{
    /// <summary>The text typed into a UCComboxGrid; a search handler puts the rows to show in result.</summary>
    public class EventArgsOfItemSearch : EventArgs
    {
        public string strText { get; set; }

        public List<object> result { get; set; }
    }

    public delegate Task ItemSearchEventHandler(object sender, EventArgsOfItemSearch e);

    /// <summary>A combo box: a text box with a drop-down button.</summary>
    public class UCCombox : UCControlBase
    {
        public TextBox txtInput = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
        protected Button btnDrop = new Button { Dock = DockStyle.Right, Width = 44, Text = "▼" };

        public UCCombox()
        {
            Size = new Size(250, 42);
            FillColor = Color.White;
            var box = new Panel { Dock = DockStyle.Fill, Padding = new Padding(2, 6, 2, 2) };
            box.Controls.Add(txtInput);
            Controls.Add(box);
            Controls.Add(btnDrop);
        }

        public string TextValue
        {
            get { return txtInput.Text; }
            set { txtInput.Text = value ?? ""; }
        }
    }

    /// <summary>
    /// A combo box whose drop-down is a grid of GridDataSource's rows with GridColumns. Typing
    /// raises KeyItemSearch and shows the rows it returns; choosing a row raises
    /// SelectedChangedEvent with the row's object as sender.
    /// </summary>
    public class UCComboxGrid : UCCombox
    {
        private readonly DataGridView grid = new DataGridView
        {
            Visible = false, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, BackgroundColor = Color.White, RowTemplate = { Height = 36 }
        };
        private List<DataGridViewColumnEntity> gridColumns = new List<DataGridViewColumnEntity>();

        public UCComboxGrid()
        {
            btnDrop.Click += (sender, e) => { if (grid.Visible) grid.Visible = false; else ShowRows(GridDataSource); };
            txtInput.KeyUp += TxtInput_KeyUp;
            txtInput.Leave += (sender, e) => BeginInvoke(new Action(() => { if (!ContainsFocus && !grid.ContainsFocus) grid.Visible = false; }));
            grid.CellClick += (sender, e) => { if (e.RowIndex >= 0) Choose(grid.Rows[e.RowIndex]); };
            grid.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter && grid.CurrentRow != null) { e.Handled = true; Choose(grid.CurrentRow); } };
            grid.ColumnWidthChanged += (sender, e) =>
            {
                var entity = e.Column.Tag as DataGridViewColumnEntity;
                if (entity != null && e.Column.Visible && entity.WidthType == SizeType.Absolute)
                    entity.Width = e.Column.Width;
            };
        }

        public event ItemSearchEventHandler KeyItemSearch;

        public event EventHandler SelectedChangedEvent;

        public List<DataGridViewColumnEntity> GridColumns
        {
            get { return gridColumns; }
            set { gridColumns = value ?? new List<DataGridViewColumnEntity>(); }
        }

        public List<object> GridDataSource { get; set; } = new List<object>();

        /// <summary>Fills the drop-down grid again from GridDataSource.</summary>
        public void setPanel()
        {
            FillRows(GridDataSource);
        }

        private async void TxtInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (grid.Visible && grid.CurrentRow != null)
                    Choose(grid.CurrentRow);
                return;
            }
            if (e.KeyCode == Keys.Down && grid.Visible)
            {
                grid.Focus();
                return;
            }
            if (e.KeyCode == Keys.Escape)
            {
                grid.Visible = false;
                return;
            }
            var args = new EventArgsOfItemSearch { strText = txtInput.Text };
            if (KeyItemSearch == null)
                args.result = GridDataSource;
            else
                foreach (ItemSearchEventHandler handler in KeyItemSearch.GetInvocationList())
                    await handler(this, args);
            if (args.strText == txtInput.Text)
                ShowRows(args.result);
        }

        private void ShowRows(List<object> rows)
        {
            Form form = FindForm();
            if (form == null)
                return;
            FillRows(rows);
            if (grid.Parent != form)
                form.Controls.Add(grid);
            Point place = form.PointToClient(PointToScreen(new Point(0, Height)));
            int width = 20;
            foreach (DataGridViewColumn column in grid.Columns)
                width += column.Visible ? column.Width : 0;
            grid.Bounds = new Rectangle(place, new Size(Math.Max(Width, width), 300));
            grid.Visible = true;
            grid.BringToFront();
        }

        private void FillRows(List<object> rows)
        {
            grid.Columns.Clear();
            foreach (DataGridViewColumnEntity entity in gridColumns)
            {
                var column = new DataGridViewTextBoxColumn { Name = entity.DataField, HeaderText = entity.HeadText, Tag = entity, Visible = entity.Width > 0 };
                column.DefaultCellStyle.Alignment = (DataGridViewContentAlignment)(int)entity.TextAlign;
                if (entity.WidthType == SizeType.Percent)
                {
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    column.FillWeight = Math.Max(1, entity.Width);
                }
                else if (entity.Width > 0)
                    column.Width = entity.Width;
                grid.Columns.Add(column);
            }
            grid.Rows.Clear();
            foreach (object row in rows ?? new List<object>())
            {
                int index = grid.Rows.Add();
                grid.Rows[index].Tag = row;
                foreach (DataGridViewColumnEntity entity in gridColumns)
                    grid.Rows[index].Cells[entity.DataField].Value = ReadField(row, entity.DataField);
            }
        }

        private static object ReadField(object row, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            PropertyInfo property = row.GetType().GetProperty(name, flags);
            if (property != null)
                return property.GetValue(row);
            FieldInfo field = row.GetType().GetField(name, flags);
            return field == null ? null : field.GetValue(row);
        }

        private void Choose(DataGridViewRow row)
        {
            grid.Visible = false;
            SelectedChangedEvent?.Invoke(row.Tag, EventArgs.Empty);
        }
    }
}
