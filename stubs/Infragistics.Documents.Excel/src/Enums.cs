// Stand-in for Infragistics.Documents.Excel: the file formats a workbook is saved in and the
// three-state boolean of cell format settings.
namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// The file format of a workbook.
    /// </summary>
    public enum WorkbookFormat
    {
        /// <summary>Binary .xls file.</summary>
        Excel97To2003,

        /// <summary>Open XML .xlsx file.</summary>
        Excel2007,
    }

    /// <summary>
    /// A format setting that is on, off, or left to the default.
    /// </summary>
    public enum ExcelDefaultableBoolean
    {
        Default,
        False,
        True,
    }
}
