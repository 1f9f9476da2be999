// Stand-in for Infragistics.Documents.Excel's Worksheet, rows and cells: cells are made when
// first reached through Rows[i].Cells[j] and written out to NPOI by Workbook.Save.
using System;
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// A worksheet.
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(string name)
        {
            Name = name;
            Rows = new WorksheetRowCollection();
        }

        internal string Name { get; }

        public WorksheetRowCollection Rows { get; }

        internal void WriteTo(IWorkbook workbook)
        {
            ISheet sheet = string.IsNullOrEmpty(Name) ? workbook.CreateSheet() : workbook.CreateSheet(Name);
            IDrawing drawing = null;
            foreach (KeyValuePair<int, WorksheetRow> row in Rows.Created)
            {
                IRow sheetRow = sheet.CreateRow(row.Key);
                foreach (KeyValuePair<int, WorksheetCell> cell in row.Value.Cells.Created)
                {
                    ICell sheetCell = sheetRow.CreateCell(cell.Key);
                    cell.Value.WriteTo(sheetCell, workbook, sheet, ref drawing);
                }
            }
        }
    }

    /// <summary>
    /// The rows of a worksheet by zero-based index.
    /// </summary>
    public class WorksheetRowCollection
    {
        internal readonly SortedDictionary<int, WorksheetRow> Created = new SortedDictionary<int, WorksheetRow>();

        public WorksheetRow this[int index]
        {
            get
            {
                WorksheetRow row;
                if (!Created.TryGetValue(index, out row))
                {
                    row = new WorksheetRow();
                    Created.Add(index, row);
                }

                return row;
            }
        }
    }

    /// <summary>
    /// A worksheet row.
    /// </summary>
    public class WorksheetRow
    {
        internal WorksheetRow()
        {
            Cells = new WorksheetCellCollection();
        }

        public WorksheetCellCollection Cells { get; }
    }

    /// <summary>
    /// The cells of a row by zero-based column index.
    /// </summary>
    public class WorksheetCellCollection
    {
        internal readonly SortedDictionary<int, WorksheetCell> Created = new SortedDictionary<int, WorksheetCell>();

        public WorksheetCell this[int index]
        {
            get
            {
                WorksheetCell cell;
                if (!Created.TryGetValue(index, out cell))
                {
                    cell = new WorksheetCell();
                    Created.Add(index, cell);
                }

                return cell;
            }
        }
    }

    /// <summary>
    /// A worksheet cell: its value, comment and format.
    /// </summary>
    public class WorksheetCell
    {
        internal WorksheetCell()
        {
            CellFormat = new WorksheetCellFormat();
        }

        public object Value { get; set; }

        public WorksheetCellComment Comment { get; set; }

        public WorksheetCellFormat CellFormat { get; }

        internal void WriteTo(ICell cell, IWorkbook workbook, ISheet sheet, ref IDrawing drawing)
        {
            if (Value == null)
            {
            }
            else if (Value is string)
            {
                cell.SetCellValue((string)Value);
            }
            else if (Value is bool)
            {
                cell.SetCellValue((bool)Value);
            }
            else if (Value is DateTime)
            {
                cell.SetCellValue((DateTime)Value);
            }
            else if (Value is IConvertible && IsNumber(Value))
            {
                cell.SetCellValue(Convert.ToDouble(Value));
            }
            else
            {
                // Values of any other type are written as their ToString() text in this stub;
                // Infragistics instead throws NotSupportedException when the Value setter is given
                // a type it cannot export.
                cell.SetCellValue(Value.ToString());
            }

            if (CellFormat.Font.Bold != ExcelDefaultableBoolean.Default)
            {
                IFont font = workbook.CreateFont();
                font.IsBold = CellFormat.Font.Bold == ExcelDefaultableBoolean.True;
                ICellStyle style = workbook.CreateCellStyle();
                style.SetFont(font);
                cell.CellStyle = style;
            }

            if (Comment != null)
            {
                if (drawing == null)
                {
                    drawing = sheet.CreateDrawingPatriarch();
                }

                // The comment box spans three columns and four rows from the cell, as Excel
                // places a new one.
                IClientAnchor anchor = workbook.GetCreationHelper().CreateClientAnchor();
                anchor.Col1 = cell.ColumnIndex + 1;
                anchor.Col2 = cell.ColumnIndex + 4;
                anchor.Row1 = cell.RowIndex;
                anchor.Row2 = cell.RowIndex + 4;
                IComment comment = drawing.CreateCellComment(anchor);
                comment.String = workbook.GetCreationHelper().CreateRichTextString(Comment.Text == null ? string.Empty : Comment.Text.UnformattedString);
                comment.Author = Comment.Author;
                cell.CellComment = comment;
            }
        }

        private static bool IsNumber(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
