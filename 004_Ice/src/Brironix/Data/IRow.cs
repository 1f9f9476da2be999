namespace Brironix.Data
{
    /// <summary>
    /// Provides access to the column values of a row by column name.
    /// </summary>
    public interface IRow
    {
        /// <summary>
        /// Gets or sets the value of the column identified by name.
        /// </summary>
        /// <param name="columnName">The name of the column.</param>
        object this[string columnName] { get; set; }
    }
}
