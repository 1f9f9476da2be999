using System;
using System.Collections.Generic;
using System.Data;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// An import the DMT runs: it states which modes it supports and which columns it needs, and
    /// sends the rows of an ImportData to the application server, reporting one ProgressState per
    /// row through the worker.
    /// </summary>
    public interface IImport : IDisposable
    {
        /// <summary>
        /// The name written to the complete log, e.g. "UD01".
        /// </summary>
        string ImportType();

        List<string> RequiredColumns();

        /// <summary>
        /// Returns the names of the given columns that the import does not know, one a line;
        /// an empty string when all are known.
        /// </summary>
        string ValidateColumns(DataColumnCollection columns);

        bool DefaultAddNew();

        bool CanAddNew();

        bool DefaultUpdateExisting();

        bool CanUpdateExisting();

        bool DefaultDelete();

        bool CanDelete();

        /// <summary>
        /// Comma separated table names of the import's data set, its main table first.
        /// </summary>
        string GetDefaultTable();

        /// <summary>
        /// The import's data set: one table per name of GetDefaultTable, one column per field.
        /// </summary>
        DataSet GetDataSet();

        /// <summary>
        /// Runs on the worker's thread. Reports every row once, in order, with a ProgressState as
        /// user state, and stops before the next row once cancellation is pending.
        /// </summary>
        void Import(ImportData data, ExtendedBackgroundWorker worker);
    }

    /// <summary>
    /// The rows to import and the modes chosen for the run.
    /// </summary>
    public class ImportData
    {
        public ImportData(DataTable data, bool add, bool update, bool delete)
        {
            this.Data = data;
            this.Add = add;
            this.Update = update;
            this.Delete = delete;
        }

        public DataTable Data { get; private set; }

        public bool Add { get; private set; }

        public bool Update { get; private set; }

        public bool Delete { get; private set; }
    }

    /// <summary>
    /// The outcome of one row, sent as the user state of a progress report.
    /// </summary>
    public class ProgressState
    {
        public bool errorOccured;

        /// <summary>
        /// What was done to which record, e.g. "UD01 A|B Added".
        /// </summary>
        public string labelStatus = string.Empty;

        public string exceptionMessage = string.Empty;

        /// <summary>
        /// Empty unless Util.LogExceptionStackTrace is set.
        /// </summary>
        public string exceptionStackTrace = string.Empty;

        /// <summary>
        /// The source row that failed, written to the reprocess file.
        /// </summary>
        public DataRow errorRow;
    }
}
