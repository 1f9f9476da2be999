namespace Ice
{
    using System.Data.SqlClient;
    using Brironix.Assemblies;
    using Ice.Lib;
    using Ice.Tableset;
	
    /// <summary>
    /// Implementers of this interface provide a method for creating a new row.
    /// </summary>
    /// <typeparam name="TRow">
    /// </typeparam>
    public interface ICreateRow<out TRow> where TRow : IceRow, new()
    {
        /// <summary>
        /// Create and return a new row.
        /// </summary>
        /// <returns></returns>
        TRow CreateRow();
    }

    /// <summary>
    /// Implementers of this interface provide a method for logically attaching (rather
    /// than simply adding it to the Table's collection) a row.
    /// </summary>
    public interface IAttachRow<in TRow> where TRow : IceRow, new()
    {
        /// <summary>
        /// Attach the row to the logical Table.  This is used to attach a detached row (row with a
        /// null RowBase.Table property).
        /// </summary>
        /// <param name="row"></param>
        void Attach (TRow row);
    }
}
