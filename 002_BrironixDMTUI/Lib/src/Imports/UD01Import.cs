/*
 * Imports rows into the server table UD01 through a UD01Impl client that is created on the first
 * Import call and released by Dispose. Import walks the rows in order and resolves each row's
 * company. ImportRow then either deletes by keys, or looks the record up and updates or adds it,
 * with SetFields copying the non-key columns the file has. A failing row is caught and reported
 * together with its source row, so the run goes on, and every row, good or bad, gives one progress
 * report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Brironix.DMT.Lib.Contracts;
using Brironix.DMT.Lib.Proxy;
using Brironix.ServiceModel.Channels;

namespace Brironix.DMT.Lib.Imports
{
    /// <summary>
    /// Imports rows of the user-defined table UD01: each row is looked up on the application
    /// server by company and keys and then added, updated or deleted there as the run's modes
    /// allow; the server's answer is the row's result.
    /// </summary>
    [DMTImport(Menu = "UD01", GroupMenu = "UD Tables", Position = 10, BrironixMenuID = "UDMT1001")]
    public class UD01Import : IImport
    {
        private const string TableName = "UD01";

        private readonly DMTSession dmtSession;
        /// <summary>
        /// Kept from the first Import call across later runs until Dispose.
        /// </summary>
        private UD01Impl ud01;

        public UD01Import(DMTSession dmtSession)
        {
            this.dmtSession = dmtSession;
        }

        public string ImportType()
        {
            return TableName;
        }

        public List<string> RequiredColumns()
        {
            // Key1 is the only field a source file must have; the other keys default to empty.
            return new List<string> { "Key1" };
        }

        public string ValidateColumns(DataColumnCollection columns)
        {
            // Names are checked against the same layout that GetDataSet gives DataSetExplorer, so
            // a column named Key6 would be listed as unknown.
            DataTable layout = this.GetDataSet().Tables[TableName];
            var unknown = new StringBuilder();
            foreach (DataColumn column in columns)
            {
                if (!layout.Columns.Contains(column.ColumnName))
                {
                    unknown.AppendLine(column.ColumnName);
                }
            }
            return unknown.ToString();
        }

        public bool DefaultAddNew()
        {
            return true;
        }

        public bool CanAddNew()
        {
            return true;
        }

        public bool DefaultUpdateExisting()
        {
            return true;
        }

        public bool CanUpdateExisting()
        {
            return true;
        }

        /// <summary>
        /// Delete is offered but off by default, because choosing it changes every row's action in
        /// ImportRow.
        /// </summary>
        public bool DefaultDelete()
        {
            return false;
        }

        public bool CanDelete()
        {
            return true;
        }

        public string GetDefaultTable()
        {
            return TableName;
        }

        public DataSet GetDataSet()
        {
            var dataSet = new DataSet();
            DataTable table = dataSet.Tables.Add(TableName);
            AddColumn(table, "Company", typeof(string), "Company", "x(8)");
            AddColumn(table, "Key1", typeof(string), "Key 1", "x(50)");
            AddColumn(table, "Key2", typeof(string), "Key 2", "x(50)");
            AddColumn(table, "Key3", typeof(string), "Key 3", "x(50)");
            AddColumn(table, "Key4", typeof(string), "Key 4", "x(50)");
            AddColumn(table, "Key5", typeof(string), "Key 5", "x(50)");
            AddColumn(table, "Character01", typeof(string), "Character 01", "x(1000)");
            // Caption and format are read by DataSetExplorer for the layout only. They do not
            // drive parsing; SetFields parses with the current culture.
            AddColumn(table, "Number01", typeof(decimal), "Number 01", "->>>,>>>,>>9.999999999");
            AddColumn(table, "Date01", typeof(DateTime), "Date 01", "99/99/9999");
            AddColumn(table, "CheckBox01", typeof(bool), "Check Box 01", "yes/no");
            return dataSet;
        }

        private static void AddColumn(DataTable table, string name, Type type, string caption, string format)
        {
            DataColumn column = table.Columns.Add(name, type);
            column.Caption = caption;
            column.ExtendedProperties["Format"] = format;
        }

        public void Import(ImportData data, ExtendedBackgroundWorker worker)
        {
            if (this.ud01 == null)
            {
                this.ud01 = this.dmtSession.CreateImpl<UD01Impl>(ImplBase<UD01SvcContract>.UriPath);
            }

            // With no rows the loop never runs, so the percent division below never sees zero.
            int total = data.Data.Rows.Count;
            for (int i = 0; i < total; i++)
            {
                // Checked before each row, so a cancel stops the run before the next row and never
                // in the middle of one.
                if (worker.CancellationPending)
                {
                    break;
                }

                DataRow row = data.Data.Rows[i];
                var state = new ProgressState();
                string company = GetText(row, "Company");
                // An empty or missing Company falls back to the session's company.
                if (company.Length == 0)
                {
                    company = this.dmtSession.SessionCompany;
                }

                // Empty keys are left out: Key1 A, Key2 B and the rest empty in company C1 give
                // "UD01 C1 A|B".
                string label = TableName + " " + company + " " + string.Join("|", new[] { "Key1", "Key2", "Key3", "Key4", "Key5" }.Select(k => GetText(row, k)).Where(k => k.Length > 0));
                try
                {
                    state.labelStatus = label + " " + this.ImportRow(row, company, data.Add, data.Update, data.Delete);
                }
                catch (Exception ex)
                {
                    // Any failure, such as a server fault, a parse error or an unlicensed company,
                    // marks only this row. errorRow lets the row be written to the reprocess file.
                    state.errorOccured = true;
                    state.labelStatus = label;
                    state.exceptionMessage = ex.Message;
                    state.exceptionStackTrace = Util.LogExceptionStackTrace ? ex.ToString() : string.Empty;
                    state.errorRow = row;
                }

                // Reports the integer percent of rows done; with 4 rows the reports are 25, 50, 75
                // and 100. The call may block here for handlers or a pause.
                worker.ReportProgress((i + 1) * 100 / total, state);
            }
        }

        /// <summary>
        /// Sends one row to the company's UD01 on the server and returns what was done.
        /// </summary>
        private string ImportRow(DataRow row, string company, bool add, bool update, bool delete)
        {
            // Checked for each row, because the company may come from the file rather than the
            // session.
            if (!this.dmtSession.IsLicensedCompany(company))
            {
                throw new InvalidOperationException(string.Format("Company {0} is not licensed for DMT.", company));
            }

            string key1 = GetText(row, "Key1");
            string key2 = GetText(row, "Key2");
            string key3 = GetText(row, "Key3");
            string key4 = GetText(row, "Key4");
            string key5 = GetText(row, "Key5");

            // When Delete is chosen, every row is deleted by its keys without a lookup, whatever
            // Add and Update say. The server faults on a missing row.
            if (delete)
            {
                this.ud01.DeleteByID(company, key1, key2, key3, key4, key5);
                return "Deleted";
            }

            // The server returns null when there is no stored row, so the choice between update
            // and add rests on this lookup.
            UD01Row record = this.ud01.GetByID(company, key1, key2, key3, key4, key5);
            string result;
            if (record != null)
            {
                if (!update)
                {
                    throw new InvalidOperationException("Record already exists and Update is not selected.");
                }
                // The stored record is changed in place, so fields the file lacks keep their
                // stored values.
                record.RowMod = "U";
                result = "Updated";
            }
            else
            {
                if (!add)
                {
                    throw new InvalidOperationException("Record does not exist and Add is not selected.");
                }
                // A new record starts with default fields (null text, zero, no date, unchecked)
                // unless the file supplies them.
                record = new UD01Row { Company = company, Key1 = key1, Key2 = key2, Key3 = key3, Key4 = key4, Key5 = key5, RowMod = "A" };
                result = "Added";
            }

            SetFields(row, record);
            // One Update call stores both cases; RowMod tells the server which.
            this.ud01.Update(record);
            return result;
        }

        /// <summary>
        /// Copies the row's non-key fields that the file has onto the record.
        /// </summary>
        private static void SetFields(DataRow row, UD01Row record)
        {
            DataColumnCollection columns = row.Table.Columns;
            if (columns.Contains("Character01"))
            {
                record.Character01 = GetText(row, "Character01");
            }

            if (columns.Contains("Number01"))
            {
                string number = GetText(row, "Number01");
                // Parsed in the current culture, so under en-US "1,234.5" gives 1234.5. An empty
                // cell gives 0, and bad text throws into the row's error.
                record.Number01 = number.Length == 0 ? 0m : decimal.Parse(number, NumberStyles.Number, CultureInfo.CurrentCulture);
            }

            if (columns.Contains("Date01"))
            {
                string date = GetText(row, "Date01");
                // An empty cell clears the date to null; other text is parsed in the current
                // culture.
                record.Date01 = date.Length == 0 ? (DateTime?)null : DateTime.Parse(date, CultureInfo.CurrentCulture);
            }

            if (columns.Contains("CheckBox01"))
            {
                record.CheckBox01 = Util.GetBooleanValue(row, "CheckBox01");
            }
        }

        private static string GetText(DataRow row, string column)
        {
            // A missing column and DBNull both read as empty text. Values are trimmed, so "  A "
            // becomes "A".
            if (!row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return string.Empty;
            }
            return row[column].ToString().Trim();
        }

        public void Dispose()
        {
            // Clearing the field makes a second Dispose do nothing and lets a later Import create
            // a new client.
            if (this.ud01 != null)
            {
                this.ud01.Dispose();
                this.ud01 = null;
            }
        }
    }
}
