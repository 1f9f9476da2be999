namespace Ice.ExtendedData
{
    /// <summary>
    /// Implemented by tables which hold extended columns.
    /// </summary>
    public interface IIceExtendedTable
    {
        /// <summary>
        /// Gets or sets the extended columns of the table.
        /// </summary>
        ExtendedColumn[] ExtendedColumns { get; set; }
    }
}
