using System;

namespace Ice.ExtendedData
{
    /// <summary>
    /// A lightweight class for for wrapping Name/Value pairs of extended data
    /// when sending them across the wire.
    /// This class is primarily used for preserving data type information wiht the
    /// extended data
    /// </summary>
    [Serializable]
    public class ExtendedDataValue
    {
        /// <summary>
        /// Name of the extended column this value belongs to.
        /// </summary>
        public string ColumnName { get; set; }

        public object Value { get; set; }

        public ExtendedDataValue(string columnName, object value)
        {
            ColumnName = columnName;
            Value = value;
        }
    }
}
