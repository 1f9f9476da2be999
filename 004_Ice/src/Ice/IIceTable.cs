namespace Ice
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Ice.Lib;
    using Ice.Tableset;

    /// <summary>
    /// IIceTable is the interface used to standardize access to all Ice Table classes.
    /// </summary>
    public interface IIceTable : IList
    {
        /// <summary>
        /// Code of the system the table belongs to.
        /// </summary>
        string SystemCode { get; }

        /// <summary>
        /// Gets the columns defined on the table.
        /// </summary>
        IceColumnCollection Columns { get; }

        /// <summary>
        /// Gets the schema name of the table.
        /// </summary>
        string SchemaName { get; }

        /// <summary>
        /// Gets the database name of the table.
        /// </summary>
        string DatabaseTableName { get; }

        /// <summary>
        /// Gets the method which checks whether a data row exists in the table.
        /// </summary>
        FindByPKDelegate DataRowExistsInTable { get; }

        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        string TableName { get; }

        /// <summary>
        /// Create a new Table object of this type.
        /// </summary>
        /// <returns></returns>
        IIceTable Create();

        /// <summary>
        /// Computes a hash over the table's properties.
        /// </summary>
        /// <returns></returns>
        long GetPropertyHash();

        /// <summary>
        /// Gets the tableset which this table belongs to.
        /// </summary>
        IceTableset Tableset { get; }

        /// <summary>
        /// Returns the type of the rows held by this table.
        /// </summary>
        Type GetRowType();

        /// <summary>
        /// Create a new IIceRow instance on this table instance.
        /// </summary>
        /// <returns></returns>
        IceRow NewRow();

        /// <summary>
    	/// Sorts the table's rows (in-place) by the specified order clause.
    	/// </summary>
        void Sort(string orderBy);

        /// <summary>
        /// Adds row to Rows collection
        /// </summary>
        /// <param name="row"></param>
        void Add(IceRow row);

        /// <summary>
        /// Removes all of the given rows from the Rows collection.
        /// </summary>
        /// <param name="rowsToRemove"></param>
        void RemoveAll(IList<IceRow> rowsToRemove);

    	/// <summary>
    	/// Get a collection of relations which are children of this table.
    	/// </summary>
    	IList<TableRelation> ChildRelations { get; }
    }
}
