/*
 * Describes a column by its name and CLR type and checks whether a name follows a legacy pattern
 * of a fixed prefix plus digits. The comparer treats two columns as equal when both name and type
 * match.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;


namespace Ice.ExtendedData
{
    [Serializable]
    public class ExtendedColumn
    {
        public string ColumnName { get; set; }
        public Type ColumnType { get; set; }

        public ExtendedColumn(string columnName, Type columnType)
        {
            ColumnName = columnName;
            ColumnType = columnType;
        }

        /// <summary>
        /// Matches a listed prefix followed only by one or more digits, ignoring case. For example,
        /// "userdate12" matches, but "Date" and "Date1a" do not.
        /// </summary>
        public static bool IsLegacyUserDefinedColumnName(string columnName)
        {
            string[] canonicalIndexPatten = new string[] { "Character","Number","CheckBox","ShortChar","Date","UserChar","UserDate","UserDecimal","UserInteger" };
            foreach (string slot in canonicalIndexPatten)
            {
                Regex regex = new System.Text.RegularExpressions.Regex("^" + slot + @"(\d+)$",
                                                                       RegexOptions.IgnoreCase);

                if (regex.Match(columnName).Success) return true;
            }
            return false;
        }
    }

    public class ExtendedColumnComparer : System.Collections.Generic.IEqualityComparer<ExtendedColumn>
    {
        public bool Equals(ExtendedColumn x, ExtendedColumn y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.ColumnName == y.ColumnName 
                && x.ColumnType == y.ColumnType;
        }

        public int GetHashCode(ExtendedColumn obj)
        {
            // Hashing only the name stays consistent with Equals, because equal columns always
            // share a name. Same-named columns of different types collide but still compare
            // unequal.
            return obj == null ? 0 : obj.ColumnName.GetHashCode();
        }
    }
}
