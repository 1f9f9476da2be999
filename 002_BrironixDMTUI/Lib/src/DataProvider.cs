/*
 * Turns an import file into a DataTable. ProcessFile checks that the file exists, picks a reader
 * by the lower-cased extension, names the table after the file and, when a converter assembly path
 * is given, passes the table through it. The delimited reader and the direct Excel reader share
 * the same rules: the first line or row gives the column names, wholly empty data rows are
 * dropped, cells past the header's width are ignored, and every cell arrives as text. The ODBC
 * route leaves column naming and typing to the driver. LoadViaODBC is process-wide static state
 * and is read on each Excel call.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CsvHelper;
using CsvHelper.Configuration;
using NPOI.SS.UserModel;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Reads an import source into a DataTable whose columns are named by the file's first line:
    /// delimited text (.csv with the given delimiter, .txt/.tab/.tsv with tabs) or an Excel
    /// workbook's first sheet (.xls/.xlsx/.xlsm), read directly or, with LoadViaODBC, through the Excel
    /// ODBC driver.
    /// </summary>
    public static class DataProvider
    {
        /// <summary>
        /// Read Excel files through the Excel ODBC driver instead of directly.
        /// </summary>
        public static bool LoadViaODBC { get; set; }

        /// <summary>
        /// Same as the three-argument overload, with no converter.
        /// </summary>
        public static DataTable ProcessFile(string filename, char delimiter)
        {
            return ProcessFile(filename, null, delimiter);
        }

        /// <summary>
        /// Reads the file and, when a converter assembly is given, hands the table to the
        /// converter's public static DataTable(DataTable) method and returns its result.
        /// </summary>
        public static DataTable ProcessFile(string filename, string converter, char delimiter)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Cannot find the file specified.", filename);
            }

            DataTable table;
            // Lower-casing sends "Data.CSV" and "data.csv" down the same branch. Any extension not
            // listed, .csv included, uses the caller's delimiter.
            string extension = Path.GetExtension(filename).ToLowerInvariant();
            switch (extension)
            {
                case ".xls":
                case ".xlsx":
                case ".xlsm":
                    // The flag is read at call time, so changing it affects only later calls.
                    table = LoadViaODBC ? ReadExcelViaOdbc(filename) : ReadExcel(filename);
                    break;
                case ".txt":
                case ".tab":
                case ".tsv":
                    // Tab-separated extensions ignore the delimiter argument.
                    table = ReadDelimited(filename, '\t');
                    break;
                default:
                    table = ReadDelimited(filename, delimiter);
                    break;
            }

            // The name is set before the converter runs, so the converter sees it; for example,
            // Parts.csv gives Parts.
            table.TableName = Path.GetFileNameWithoutExtension(filename);

            // A null or empty converter skips conversion.
            if (!string.IsNullOrEmpty(converter))
            {
                table = Convert(table, converter);
            }

            return table;
        }

        private static DataTable ReadDelimited(string filename, char delimiter)
        {
            var table = new DataTable();
            // The header is handled by hand, so HasHeaderRecord is off. The null callbacks,
            // together with DetectColumnCountChanges off, let malformed quotes and ragged lines
            // through instead of throwing.
            var configuration = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = delimiter.ToString(),
                HasHeaderRecord = false,
                BadDataFound = null,
                MissingFieldFound = null,
                DetectColumnCountChanges = false
            };

            // FileShare.ReadWrite lets a file that is open in a spreadsheet still be read.
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            using (var csv = new CsvParser(reader, configuration))
            {
                // The first record becomes the columns. A repeated header name makes Columns.Add
                // throw a DuplicateNameException.
                bool header = true;
                while (csv.Read())
                {
                    string[] fields = csv.Record;
                    if (header)
                    {
                        foreach (string field in fields)
                        {
                            table.Columns.Add(field.Trim());
                        }
                        header = false;
                        continue;
                    }

                    // A line whose fields are all empty, such as ",,,", is skipped rather than
                    // added as a blank row.
                    if (fields.All(string.IsNullOrEmpty))
                    {
                        continue;
                    }

                    DataRow row = table.NewRow();
                    // The loop is bounded by both lengths: extra fields on a long line are
                    // dropped, and columns a short line lacks stay DBNull.
                    for (int i = 0; i < fields.Length && i < table.Columns.Count; i++)
                    {
                        row[i] = UnwrapFormula(fields[i]);
                    }
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        /// <summary>
        /// The reprocess file keeps leading zeros by writing ="00123"; such a cell reads as 00123.
        /// </summary>
        private static string UnwrapFormula(string value)
        {
            // The value needs at least the three wrapper characters. The value =\"\" becomes an
            // empty string, and a value like =SUM(A1) is returned unchanged.
            if (value != null && value.Length >= 3 && value.StartsWith("=\"") && value.EndsWith("\""))
            {
                // For ="00123" (8 characters), this takes 5 characters from index 2 and gives
                // 00123; doubled quotes inside are then unescaped.
                return value.Substring(2, value.Length - 3).Replace("\"\"", "\"");
            }
            return value;
        }

        private static DataTable ReadExcel(string filename)
        {
            var table = new DataTable();
            IWorkbook workbook;
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                workbook = WorkbookFactory.Create(stream);
            }

            ISheet sheet = workbook.GetSheetAt(0);
            // The header is the sheet's first present row, which need not be row 0. A sheet with
            // no rows gives an empty table.
            IRow headerRow = sheet.GetRow(sheet.FirstRowNum);
            if (headerRow == null)
            {
                return table;
            }

            var formatter = new DataFormatter(CultureInfo.InvariantCulture);
            // LastCellNum is one past the last cell index, so it serves as the column count; for
            // example, cells A to D give 4.
            int lastCell = headerRow.LastCellNum;
            for (int c = 0; c < lastCell; c++)
            {
                ICell cell = headerRow.GetCell(c);
                // A gap in the header gets a positional name, so a missing third cell makes
                // Column3.
                table.Columns.Add(cell == null ? "Column" + (c + 1) : formatter.FormatCellValue(cell).Trim());
            }

            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow excelRow = sheet.GetRow(r);
                if (excelRow == null)
                {
                    continue;
                }

                DataRow row = table.NewRow();
                bool empty = true;
                // Only the header's width is read. Null cells stay DBNull and do not count as
                // content.
                for (int c = 0; c < lastCell; c++)
                {
                    ICell cell = excelRow.GetCell(c);
                    if (cell == null)
                    {
                        continue;
                    }

                    // DataFormatter returns each cell's displayed text in the invariant culture,
                    // so numbers and dates arrive as strings.
                    string value = formatter.FormatCellValue(cell);
                    if (!string.IsNullOrEmpty(value))
                    {
                        empty = false;
                    }
                    row[c] = value;
                }

                // A row with only empty or missing cells is dropped, as in ReadDelimited.
                if (!empty)
                {
                    table.Rows.Add(row);
                }
            }

            return table;
        }

        private static DataTable ReadExcelViaOdbc(string filename)
        {
            string connectionString = "Driver={Microsoft Excel Driver (*.xls, *.xlsx, *.xlsm, *.xlsb)};DBQ=" + filename + ";ReadOnly=1;";
            using (var connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                DataTable sheets = connection.GetSchema("Tables");
                // Takes the first table the driver lists in its schema. Column names and types
                // come from the driver, not from the rules of the other readers.
                string sheetName = sheets.Rows[0]["TABLE_NAME"].ToString();

                var table = new DataTable();
                using (var adapter = new OdbcDataAdapter("SELECT * FROM [" + sheetName + "]", connection))
                {
                    adapter.Fill(table);
                }
                return table;
            }
        }

        private static DataTable Convert(DataTable table, string converter)
        {
            // Loads the converter from its file path. The first exported public static method that
            // takes and returns a single DataTable is used, whatever its class or name.
            Assembly assembly = Assembly.LoadFrom(converter);
            MethodInfo method = assembly.GetExportedTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.ReturnType == typeof(DataTable)
                    && m.GetParameters().Length == 1
                    && m.GetParameters()[0].ParameterType == typeof(DataTable));

            if (method == null)
            {
                throw new InvalidOperationException("The converter " + converter + " has no public static method that takes and returns a DataTable.");
            }

            // An exception thrown inside the converter reaches the caller wrapped in a
            // TargetInvocationException from Invoke.
            return (DataTable)method.Invoke(null, new object[] { table });
        }
    }
}
