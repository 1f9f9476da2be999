/*
 * Reads and writes a value on an extension row by this column's name, passing the call to the
 * row's string indexer. A null row throws ArgumentNullException, and a row of any other type
 * throws InvalidOperationException.
 */
using System;
using Brironix.ServiceModel.Resources;

namespace Ice.Extensions
{
    internal class ExtensionColumn : DynamicIceColumn
    {
        public ExtensionColumn(string columnName, Type dataType)
            : base(columnName, dataType)
        {

        }

        public override object GetValue(object row)
        {
            if (row == null)
                throw new ArgumentNullException("row");
            ExtensionRow extRow = row as ExtensionRow;
            if (extRow != null)
            {
                // The lookup is by ColumnName, so a name missing from the row's table falls
                // through to the base row indexer.
                return extRow[ColumnName];
            }

            throw new InvalidOperationException(Strings.ExtensionRowIsExpected);
        }

        public override void SetValue<TValue>(object row, TValue value)
        {
            if (row == null)
                throw new ArgumentNullException("row");
            ExtensionRow extRow = row as ExtensionRow;
            if (extRow != null)
            {
                extRow[ColumnName] = value;
                return;
            }

            throw new InvalidOperationException(Strings.ExtensionRowIsExpected);
        }
    }
}
