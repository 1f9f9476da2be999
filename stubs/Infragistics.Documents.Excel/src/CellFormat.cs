// Stand-in for Infragistics.Documents.Excel's cell format, font, comment and formatted string:
// the settings a cell carries until Workbook.Save writes them through NPOI.
namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// The format of a cell.
    /// </summary>
    public class WorksheetCellFormat
    {
        internal WorksheetCellFormat()
        {
            Font = new WorkbookFont();
        }

        public WorkbookFont Font { get; }
    }

    /// <summary>
    /// The font settings of a cell format.
    /// </summary>
    public class WorkbookFont
    {
        internal WorkbookFont()
        {
        }

        public ExcelDefaultableBoolean Bold { get; set; }
    }

    /// <summary>
    /// A comment (note) on a cell.
    /// </summary>
    public class WorksheetCellComment
    {
        public FormattedString Text { get; set; }

        public string Author { get; set; }
    }

    /// <summary>
    /// Text for a comment.
    /// </summary>
    public class FormattedString
    {
        public FormattedString(string unformattedString)
        {
            UnformattedString = unformattedString;
        }

        public string UnformattedString { get; }
    }
}
