/*
 * Extends IRow, so the column indexer stays available, and adds read-only schema, entity-set name,
 * extended-column names and an extended-table flag.
 */
namespace Brironix.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// For LINQ-to-SQL DataContext
    /// </summary>
    public interface ILinqRow : IRow
    {
        string Schema { get; }

        string EntitySetName { get; }

        IEnumerable<string> ExtendedColumnNames { get; }

        bool HasExtendedTable { get; }
    }
}
