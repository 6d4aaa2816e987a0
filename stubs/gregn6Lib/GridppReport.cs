// Stand-in for the gregn6Lib report engine (a COM renderer), which is not rebuilt here. It reads a
// plain template (lines "QuerySQL=…" and "Fields=a,b,…"), raises FetchRecord when printing, and
// writes the filled records as text to printout.txt in the working folder; PrintPreview shows the
// same text in a window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace gregn6Lib
{
    public delegate void _IGridppReportEvents_FetchRecordEventHandler();

    public interface IGRField
    {
        string Name { get; }

        object Value { get; set; }
    }

    public interface IGridppReport
    {
        GRDetailGrid DetailGrid { get; }
    }

    public class GRField : IGRField
    {
        public GRField(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public object Value { get; set; }
    }

    public class GRFields : IEnumerable
    {
        internal readonly List<GRField> list = new List<GRField>();

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>The records of the detail grid: Append starts one, the fields take its values, Post keeps it.</summary>
    public class GRRecordset
    {
        internal readonly List<string> records = new List<string>();

        public string QuerySQL { get; set; } = "";

        public GRFields Fields { get; } = new GRFields();

        public void Append()
        {
            foreach (GRField field in Fields.list)
                field.Value = null;
        }

        public void Post()
        {
            records.Add(string.Join("; ", Fields.list.ConvertAll(f => f.Name + "=" + Convert.ToString(f.Value))));
        }
    }

    public class GRDetailGrid
    {
        public GRRecordset Recordset { get; } = new GRRecordset();
    }

    public class GRParameter
    {
        public string AsString { get; set; } = "";
    }

    public class GRParameters
    {
        private readonly Dictionary<string, GRParameter> parameters = new Dictionary<string, GRParameter>();

        public GRParameter this[string name]
        {
            get
            {
                GRParameter parameter;
                if (!parameters.TryGetValue(name, out parameter))
                    parameters[name] = parameter = new GRParameter();
                return parameter;
            }
        }
    }

    public class GRPrinter
    {
        public int Copies { get; set; } = 1;
    }

    public class GridppReport : IGridppReport
    {
        private string templateName = "";

        public event _IGridppReportEvents_FetchRecordEventHandler FetchRecord;

        public GRDetailGrid DetailGrid { get; private set; } = new GRDetailGrid();

        public GRParameters Parameters { get; } = new GRParameters();

        public GRPrinter Printer { get; } = new GRPrinter();

        public void LoadFromFile(string path)
        {
            templateName = Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
            DetailGrid = new GRDetailGrid();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                if (line.StartsWith("QuerySQL="))
                    DetailGrid.Recordset.QuerySQL = line.Substring("QuerySQL=".Length);
                else if (line.StartsWith("Fields="))
                    foreach (string name in line.Substring("Fields=".Length).Split(','))
                        DetailGrid.Recordset.Fields.list.Add(new GRField(name.Trim()));
            }
        }

        /// <summary>
        /// In this stub showPrintDialog is ignored and nothing goes to a printer: the rendered text
        /// is appended to printout.txt. The real engine shows a print dialog when the argument is
        /// true. Printer.Copies only appears in the header line here; the records are not repeated
        /// once per copy.
        /// </summary>
        public void Print(bool showPrintDialog)
        {
            File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "printout.txt"), Render(), Encoding.UTF8);
        }

        public void PrintPreview(bool modal)
        {
            var preview = new Form { Text = "打印预览 " + templateName, Size = new Size(640, 480), StartPosition = FormStartPosition.CenterScreen };
            preview.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, Text = Render().Replace("\n", Environment.NewLine) });
            if (modal)
                preview.ShowDialog();
            else
                preview.Show();
        }

        private string Render()
        {
            DetailGrid.Recordset.records.Clear();
            FetchRecord?.Invoke();
            var text = new StringBuilder("=== " + templateName + " copies=" + Printer.Copies + "\n");
            foreach (string record in DetailGrid.Recordset.records)
                text.Append(record + "\n");
            return text.ToString();
        }
    }
}
