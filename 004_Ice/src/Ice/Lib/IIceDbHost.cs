namespace Ice.Lib
{
    using System;
    using System.Data.Common;
    using System.Data.SqlClient;
    using Ice.ExtendedData;

	/// <summary>
    /// Interface to access some DatabaseHost methods in Ice.Core.
    /// </summary>
    public interface IIceDbHost
    {
        /// <summary>
        /// Gets a value indicating whether the server is running.
        /// </summary>
        bool IsServerProcess { get; }

        /// <summary>
        /// Checks whether the given row is a LINQ row.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        bool IsLinqRow(object row);

        /// <summary>
        /// Checks whether the given row type implements a LINQ interface.
        /// </summary>
        /// <param name="rowType"></param>
        /// <returns></returns>
        bool IsLinqRowType(Type rowType);

        /// <summary>
        /// Checks whether the given row type implements an Entity interface.
        /// </summary>
        /// <param name="declaringType"></param>
        /// <returns></returns>
        bool IsEntityRowType(Type declaringType);

        /// <summary>
        /// Retrieve an extended table.
        /// </summary>
        /// <param name="schemaName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        ExtendedTable GetExtendedTable(string schemaName, string tableName);

        /// <summary>
        /// Initializes the given row.
        /// </summary>
        void InitializeRow(IceRow iceRow);

        /// <summary>
        /// Logs the given exception.
        /// </summary>
        /// <param name="ex"></param>
        void LogException(Exception ex);
    }
}
