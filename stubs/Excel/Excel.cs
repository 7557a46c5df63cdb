// Stand-in for Excel, a host program reached through COM, which this machine does not have. It
// holds only the members DataLogForm's export calls: the cells it is given are kept, and
// SaveCopyAs writes them to the file as tab-separated rows. Formatting calls are taken and
// ignored.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign
    {
        xlHAlignLeft = -4131
    }

    public interface Application
    {
        bool DisplayAlerts { get; set; }
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        Range Cells { get; }
        Range get_Range(object Cell1, object Cell2);
        void Quit();
    }

    public class ApplicationClass : Application
    {
        private readonly Dictionary<KeyValuePair<int, int>, object> Sheet = new Dictionary<KeyValuePair<int, int>, object>();
        private readonly Workbooks Books;

        public ApplicationClass()
        {
            Books = new Workbooks(Sheet);
        }

        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public Workbooks Workbooks { get { return Books; } }
        public Range Cells { get { return new Range(Sheet); } }
        /// <summary>
        /// Both cell arguments are ignored and the whole sheet comes back, unlike Excel, whose
        /// range spans only Cell1 to Cell2.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2) { return new Range(Sheet); }
        public void Quit() { }
    }

    public class Workbooks
    {
        private readonly Workbook Book;

        internal Workbooks(Dictionary<KeyValuePair<int, int>, object> Sheet)
        {
            Book = new Workbook(Sheet);
        }

        /// <summary>
        /// Template is ignored and every call returns the same one workbook, unlike Excel, which
        /// adds a new workbook each time.
        /// </summary>
        public Workbook Add(object Template) { return Book; }
        public Workbook this[object Index] { get { return Book; } }
    }

    public class Workbook
    {
        private readonly Dictionary<KeyValuePair<int, int>, object> Sheet;

        internal Workbook(Dictionary<KeyValuePair<int, int>, object> sheet)
        {
            Sheet = sheet;
        }

        /// <summary>Writes rows 1 to the last given, each as its cells joined by tabs.</summary>
        public void SaveCopyAs(object Filename)
        {
            int Rows = Sheet.Keys.Select(k => k.Key).DefaultIfEmpty(0).Max();
            int Columns = Sheet.Keys.Select(k => k.Value).DefaultIfEmpty(0).Max();
            using (StreamWriter Writer = new StreamWriter((string)Filename))
            {
                for (int Row = 1; Row <= Rows; Row++)
                {
                    object Cell;
                    Writer.WriteLine(string.Join("\t", Enumerable.Range(1, Columns).Select(Column =>
                        Sheet.TryGetValue(new KeyValuePair<int, int>(Row, Column), out Cell) ? System.Convert.ToString(Cell) : "")));
                }
            }
        }
    }

    public class Range
    {
        private readonly Dictionary<KeyValuePair<int, int>, object> Sheet;

        internal Range(Dictionary<KeyValuePair<int, int>, object> sheet)
        {
            Sheet = sheet;
            Font = new Font();
            Interior = new Interior();
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            // Reading gives the stored value and throws KeyNotFoundException for a cell never set,
            // unlike Excel, whose indexer gives a Range for any cell.
            get { return Sheet[new KeyValuePair<int, int>((int)RowIndex, (int)ColumnIndex)]; }
            set { Sheet[new KeyValuePair<int, int>((int)RowIndex, (int)ColumnIndex)] = value; }
        }

        public object MergeCells { get; set; }
        public object HorizontalAlignment { get; set; }
        public object NumberFormatLocal { get; set; }
        public Font Font { get; private set; }
        public Interior Interior { get; private set; }
        public Range EntireColumn { get { return this; } }
        public object AutoFit() { return true; }
    }

    public class Font
    {
        public object FontStyle { get; set; }
    }

    public class Interior
    {
        public object ColorIndex { get; set; }
    }
}
