/*
 * Lists every key and value of the TOUCH section of touch.ini in a two-column grid where only the
 * value column can be edited. Save writes each row back to the same section and then closes the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace touch
{
    /// <summary>Edits the TOUCH settings of touch.ini; Save writes them back.</summary>
    public class FrmSetting : Form
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's current directory, not the
        /// program's folder.
        /// </summary>
        private readonly IniFile ini = new IniFile("./touch.ini");
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, RowHeadersVisible = false };

        public FrmSetting()
        {
            Text = "设置";
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            grid.Columns.Add("key", "设置");
            grid.Columns.Add("value", "值");
            grid.Columns[0].ReadOnly = true;
            grid.Columns[0].Width = 200;
            grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // No rows can be added, so Save only writes back keys that were read here.
            foreach (KeyValuePair<string, string> setting in ini.readSection("TOUCH"))
                grid.Rows.Add(setting.Key, setting.Value);
            var save = new Button { Text = "保存", Dock = DockStyle.Bottom, Height = 50 };
            save.Click += save_Click;
            // The grid is added before the button so the bottom-docked button takes its strip
            // first and the grid fills the rest.
            Controls.Add(grid);
            Controls.Add(save);
        }

        private void save_Click(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited, so a value typed without leaving the cell
            // is saved too.
            grid.EndEdit();
            foreach (DataGridViewRow row in grid.Rows)
                ini.writeIni(Convert.ToString(row.Cells[0].Value), Convert.ToString(row.Cells[1].Value));
            Close();
        }
    }
}
