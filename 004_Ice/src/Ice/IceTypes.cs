namespace Ice
{
    using System.Diagnostics.CodeAnalysis;
    using System.Data;
    using System.Data.SqlClient;
    using Ice.Lib;
    using Ice.Tableset;
    using Brironix.ServiceModel.Utilities;

    /// <summary>
    /// State of the Row (should match state of data row
    /// </summary>
    public enum IceRowState
    {
        /// <summary>
        /// Row was fetched and no fields have changed.
        /// </summary>
        Unchanged,
        /// <summary>
        /// Row has been added.
        /// </summary>
        Added,
        /// <summary>
        /// Row has been deleted.
        /// </summary>
        Deleted,
        /// <summary>
        /// Row is modified/has been updated.
        /// </summary>
        Updated,
    }

    /// <summary>
    /// Implemented by classes backing rows where the row has a DataSet wide definition for RowMod.
    /// </summary>
    public interface IRowWithRowMod
    {
        /// <summary>
        /// Gets or sets column value
        /// </summary>
        string RowMod { get; set; }
    }
}
