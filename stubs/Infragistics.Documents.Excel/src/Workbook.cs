// Stand-in for Infragistics.Documents.Excel's Workbook, handing on to NPOI: the workbook is
// kept in memory and written by Save as .xls (HSSF) or .xlsx (XSSF) according to its format.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// An Excel workbook.
    /// </summary>
    public class Workbook
    {
        public Workbook(WorkbookFormat format)
        {
            CurrentFormat = format;
            Worksheets = new WorksheetCollection();
        }

        private WorkbookFormat CurrentFormat { get; }

        public WorksheetCollection Worksheets { get; }

        /// <summary>
        /// Writes the workbook to the file, replacing it.
        /// </summary>
        public void Save(string fileName)
        {
            IWorkbook workbook = CurrentFormat == WorkbookFormat.Excel2007 ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            foreach (Worksheet worksheet in Worksheets)
            {
                worksheet.WriteTo(workbook);
            }

            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
        }
    }

    /// <summary>
    /// The worksheets of a workbook, in order.
    /// </summary>
    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        private readonly List<Worksheet> worksheets = new List<Worksheet>();

        /// <summary>
        /// Adds a worksheet with the given name at the end.
        /// </summary>
        public Worksheet Add(string name)
        {
            var worksheet = new Worksheet(name);
            worksheets.Add(worksheet);
            return worksheet;
        }

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return worksheets.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
