/*
 * Lets the user pick which columns of an import type go into a template file and save them as a
 * header row in CSV or Excel. The column list comes from a DataSetExplorer table with Name,
 * Selected, Type, Format and Description columns. TemplateView is a DataView over that same table,
 * so SelectAll, UnselectAll and the grid all change one set of rows. Setting SearchText or
 * FilterTable rebuilds the view's row filter. Saving clears that filter for the duration, so
 * selected columns that are hidden are still written.
 */
using Brironix.DMT.Lib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using Infragistics.Documents.Excel;
using Caliburn.Micro;
using System.Windows;
using System.Text;

namespace Brironix.DMT.UI
{
    public class TemplateBuilderViewModel : ViewModelBase, IHaveDefaultHeight, IHaveDefaultWidth, Caliburn.Micro.IHaveDisplayName
    {
        private string _filterTable;
        /// <summary>
        /// Index 0 is "All", inserted by the constructor; the rest come from the import type's
        /// default table list.
        /// </summary>
        private List<string> _filterTables;
        private string _searchText;

        private DataTable _dt;
        /// <summary>
        /// Column names that UnselectAll keeps selected and that the Excel export shows in bold.
        /// </summary>
        private List<string> _requiredColumns;
        private DMTAppPropertiesDocument _properties;

        public string DisplayName { get; set; }
        public DataView TemplateView { get; private set; }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                SetRowFilter();
            }
        }

        public string FilterTable
        {
            get { return _filterTable; }
            set
            {
                _filterTable = value;
                SetRowFilter();
            }
        }

        public List<string> FilterTables
        {
            get { return _filterTables; }
            set { _filterTables = value; }
        }

        /// <summary>
        /// Escapes text for a DataView LIKE pattern: '*', '%', '[' and ']' are wrapped in brackets
        /// so they match literally, and a single quote is doubled so it cannot end the string
        /// literal; for example a*b's becomes a[*]b''s.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                {
                    sb.Append('[').Append(c).Append(']');
                }
                else if (c == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Combines the search text and the table choice with "and"; for example search id with
        /// table Contact (not the first table) gives Name LIKE '*id*' and Name LIKE 'Contact#*'.
        /// </summary>
        private void SetRowFilter()
        {
            string filter = string.Empty;
            if (!string.IsNullOrEmpty(_searchText))
            {
                filter = "Name LIKE '*" + EscapeLikeValue(_searchText) + "*'";
            }
            if (_filterTable != "All")
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    filter = filter + " and ";
                }
                // The first table after All is matched by names containing no #, and every other
                // table by names starting with the table name followed by #.
                if (_filterTable == _filterTables[1])
                {
                    filter += "Name not LIKE '*#*'";
                }
                else
                {
                    filter = filter + "Name LIKE '" + EscapeLikeValue(_filterTable ?? string.Empty) + "#*'";
                }
            }
            TemplateView.RowFilter = filter;
        }

        public void CreateTemplate()
        {
            var sfd = new SaveFileDialog();
            sfd.Filter = "CSV|*.csv|Excel 2003|*.xls|Excel 2007|*.xlsx";
            sfd.AddExtension = true;
            sfd.DefaultExt = ".csv";
            // The filter is cleared so the save methods iterate every row, not only the visible
            // ones, and it is restored whether the dialog is confirmed or cancelled.
            var filter = TemplateView.RowFilter;
            TemplateView.RowFilter = "";
            if (sfd.ShowDialog() == true)
            {
                // FilterIndex is one-based and follows the order of the three pairs in Filter
                // above.
                switch (sfd.FilterIndex)
                {
                    case 1:
                        SaveTemplateAsCsv(sfd.FileName);
                        break;
                    case 2:
                        SaveTemplateAsExcel(sfd.FileName, WorkbookFormat.Excel97To2003);
                        break;
                    case 3:
                        SaveTemplateAsExcel(sfd.FileName, WorkbookFormat.Excel2007);
                        break;
                }
            }
            TemplateView.RowFilter = filter;
        }

        private void SaveTemplateAsCsv(string fileName)
        {
            try
            {
                string[] lines = new string[1];
                // The delimiter from the application properties is checked before anything is
                // written; an invalid one raises an exception that the catch below shows in a
                // message box.
                char delim = _properties.TextFileDelimiter;
                if (ValidationHelper.IsValidateDelimiter(delim))
                {
                    foreach (DataRowView drv in TemplateView)
                    {
                        if (drv["Selected"].ToString().Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                        {
                            lines[0] += drv["Name"].ToString();
                            lines[0] += ",";
                        }
                    }
                    //remove extra comma
                    lines[0] = lines[0].TrimEnd(new[] {','});
                    // Names are first joined with commas, then every comma is swapped for the
                    // configured delimiter, so Id and Name with ';' give Id;Name.
                    lines[0] = lines[0].Replace(',', delim);
                    // The whole file is this single header line, written as ASCII.
                    File.WriteAllLines(fileName, lines, Encoding.ASCII);
                } 
                else
                {
                    throw new Exception($"{delim} is an invalid delimeter. \n "+
                    "Valid delimeters are: \n[': (Colon)',  '; (SemiColon)', ' (Space)', ', (Comma)', '= (Equals)'] \n"+
                    " Please go to Settings > Preferences, and correct the csv text delimeter");
                }      
            }
            catch (IOException ioex)
            {
                MessageBox.Show("Error: Ensure the file is not in use by another program.\n " + ioex.Message,
                    "File Save Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message, "File Save Error", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        private void SaveTemplateAsExcel(string fileName, WorkbookFormat format)
        {
            try
            {
                // Creates a workbook with one sheet named after the table and writes each selected
                // column's name into the next cell of the first row.
                var wb = new Workbook(format);
                var ws = wb.Worksheets.Add(_dt.TableName);

                int index = 0;
                foreach (DataRowView drv in TemplateView)
                {
                    if (drv["Selected"].ToString().Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                    {
                        ws.Rows[0].Cells[index].Value = drv["Name"].ToString();
                        string comment = string.Empty;
                        ws.Rows[0].Cells[index].Comment = new WorksheetCellComment();
                        if (!string.IsNullOrEmpty(drv["Description"].ToString()))
                        {
                            comment += drv["Description"].ToString();
                        }
                        // The comment starts with the Format value for string columns and with the
                        // Type value otherwise; for example Type Int32 with Description Age gives
                        // Int32. Age.
                        if (drv["Type"].ToString().Equals("String", StringComparison.OrdinalIgnoreCase))
                        {
                            comment = drv["Format"].ToString() + ". " + comment;
                        }
                        else
                        {
                            comment = drv["Type"].ToString() + ". " + comment;
                        }
                        ws.Rows[0].Cells[index].Comment.Text = new FormattedString(comment);
                        ws.Rows[0].Cells[index].Comment.Author = "DMT";
                        //mark required fields
                        if (_requiredColumns.Contains(drv["Name"].ToString()))
                        {
                            ws.Rows[0].Cells[index].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                        }
                        index++;
                    }
                }
                wb.Save(fileName);
            }
            catch (IOException ioex)
            {
                // Reached for IO failures such as the file being open in another program; other
                // exceptions fall to the general message below.
                MessageBox.Show("Error: Ensure the file is not in use by another program.\n " + ioex.Message,
                    "File Save Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message, "File Save Error", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        public void SelectAll()
        {
            foreach (var o in _dt.Rows)
            {
                var dataRow = (DataRow)o;
                dataRow["Selected"] = true;
            }
        }

        public void UnselectAll()
        {
            foreach (DataRow dataRow in _dt.Rows)
            {
                // Clears the selection but leaves required columns ticked, so they stay in any
                // saved template.
                dataRow["Selected"] = _requiredColumns.Contains(dataRow["Name"].ToString());
            }
        }

        public TemplateBuilderViewModel(DMTWindowManager windowManager, IImport importType, DataTable importData, DMTAppPropertiesDocument properties)
            : base(windowManager)
        {
            DisplayName = "Template Builder";
            var datasetexplorer = new DataSetExplorer(importType);
            _dt = datasetexplorer.DataTable;
            _requiredColumns = datasetexplorer.RequiredColumns;
            _properties = properties;
            // The default table string is split on commas and All is put in front, so index 1 is
            // the first real table.
            _filterTables = new List<string>(importType.GetDefaultTable().Split(','));
            _filterTables.Insert(0, "All");
            // The backing fields are set directly rather than through the properties, because
            // SetRowFilter writes to TemplateView, which is created only at the end.
            _filterTable = "All";
            // Runs before the view is created, ticking only the columns whose names appear in the
            // supplied import data.
            SetDefaultFields(importData);
            TemplateView = new DataView(_dt);
        }

        private void SetDefaultFields(DataTable importData)
        {
            // When either table is null, the Selected values from DataSetExplorer are left as they
            // are.
            if (importData != null && _dt != null)
            {
                var columnNames = new List<string>();
                foreach (DataColumn dataColumn in importData.Columns)
                {
                    columnNames.Add(dataColumn.ColumnName);
                }
                foreach (DataRow row in _dt.Rows)
                {
                    row["Selected"] = columnNames.Contains(row["Name"].ToString());
                }
            }
        }

        /// <summary>
        /// Default size of the window hosting this view model.
        /// </summary>
        public int Height => 600;
        public int Width => 800;
    }
}
