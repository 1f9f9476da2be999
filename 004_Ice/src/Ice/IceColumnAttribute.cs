namespace Ice
{
    using System;

    /// <summary>
    /// Decorates a data frame column with this attribute.
    /// If this is an extended column, pass isExtendedColumn parameter with true value.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Property)]
    public class IceColumnAttribute : Attribute
    {
        public IceColumnAttribute()
        {
        }

        /// <summary>
        /// The parameter marks the decorated property as an extended column; the default
        /// constructor leaves it false.
        /// </summary>
        public IceColumnAttribute(bool IsExtendedColumn)
        {
            this.IsExtendedColumn = IsExtendedColumn;
        }

        public bool IsExtendedColumn { get; set; }
    }
}
