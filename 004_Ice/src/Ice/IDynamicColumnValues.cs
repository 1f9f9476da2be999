namespace Ice
{
    using System.ComponentModel;

    /// <summary>
    /// This interface is used to define the contract for extended ice rows whose "backing class" (non-generated 
    /// mostly hand-written behavior class for a row) does not/cannot extend the IceRow base class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IDynamicColumnValues
    {
        /// <summary>
        /// Gets or sets the dynamic column values for this row.
        /// </summary>
        DynamicColumnValues DynamicColumnValues { get; set; }

        /// <summary>
        /// Gets or sets the value of a dynamic column identified by name.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        object this[string columnName] { get; set; }
    }
}
