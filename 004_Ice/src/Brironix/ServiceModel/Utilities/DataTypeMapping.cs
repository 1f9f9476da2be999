/*
 * Maps database and .NET type names to CLR types, C# type names and default-value expressions, and
 * reshapes identifier casing. Most lookups lower-case their input with the invariant culture and
 * throw a plain Exception for any name they do not list. ConvertInitialValueToType instead matches
 * exactly and never throws for an unlisted type. Each method keeps its own case list, so "varchar"
 * is accepted by GetTypeFromSqlType but rejected by GetSDSTypeFromSqlType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brironix.ServiceModel.Utilities
{
    public class DataTypeMapping
    {
        /// <summary>
        /// Returns C# source text rather than a value, e.g. "decimal" gives 0m and "guid" gives
        /// Guid.Empty. "nullable`1" matches the Name of a Nullable&lt;T&gt; type, and a null
        /// sqlType fails in ToLower before the switch.
        /// </summary>
        public static string GetDefaultValue(string sqlType)
        {
            switch(sqlType.ToLower(CultureInfo.InvariantCulture))
            {
                case "nvarchar":
                case "nchar":
                case "string":
                    return "string.Empty";
                case "bit":
                case "bool":
                case "boolean":
                    return "false";
                case "decimal":
                    return "0m";
                case "int":
                case "int32":
                case "int64":
                case "long":
                    return "0";
                case "datetimeoffset":
                case "datetime":
                case "date":
                    return "new DateTime()";
                case "uniqueidentifier":
                case "guid":
                    return "Guid.Empty";
                case "nullable`1":
                case "datetime?":
                    return "null";
                default:
                    throw new Exception("Unknown datatype: " + sqlType);
            }
        }

        /// <summary>
        /// Parse failures fall back to defaults: "int" with "abc" gives 0, and "uniqueidentifier"
        /// with bad text gives Guid.Empty, but an unparsable "datetime" gives null. "bit" is true
        /// only for exactly "1", so "true" gives false. decimal and DateTime parse with the current
        /// culture.
        /// </summary>
        internal static object ConvertInitialValueToType(string sqlDataType, string initialVal)
        {
            int initialInt;
            long initialLong;

            // Nothing is lower-cased here, so "INT" falls to the default and comes back as the
            // original string.
            switch (sqlDataType)
            {
                case "int":
                    initialInt = 0;
                    int.TryParse(initialVal, out initialInt);
                    return initialInt;
                case "decimal":
                    decimal initialDecimal = 0;
                    decimal.TryParse(initialVal, out initialDecimal);
                    return initialDecimal;
                case "bigint":
                    initialLong = 0;
                    long.TryParse(initialVal, out initialLong);
                    return initialLong;
                case "bit":
                    if (initialVal == "1")
                        return true;
                    else return false;
                case "uniqueidentifier":
                    Guid initialGuid = Guid.Empty;
                    Guid.TryParse(initialVal, out initialGuid);
                    return initialGuid;
                case "datetime":
                    DateTime initialDateTime;
                    if (DateTime.TryParse(initialVal, out initialDateTime))
                        return initialDateTime;
                    else return null;
                case "nvarchar":
                case "sysname":
                case "nchar":
                case "xml":
                    return initialVal;
                default:
                    return initialVal;
            }
        }

        /// <summary>
        /// Removes hyphens only, so "Order-Id" becomes "OrderId"; spaces and other characters pass
        /// through.
        /// </summary>
        public static string ScrubColumnName(string columnName)
        {
            return columnName.Replace("-", "");
        }

        /// <summary>
        /// Takes more names than GetSDSTypeFromSqlType: it also accepts char, varchar, smallint,
        /// tinyint and timestamp. It maps the date names to Nullable&lt;DateTime&gt;, where that
        /// method gives plain DateTime.
        /// </summary>
        public static Type GetTypeFromSqlType(string dbType)
        {
            switch (dbType.ToLower(CultureInfo.InvariantCulture))
            {
                case "char":
                case "varchar":
                case "nvarchar":
                case "nchar":
                case "sysname":
                    return typeof(string);
                case "bit":
                    return typeof(bool);
                case "decimal":
                    return typeof(decimal);
                case "smallint":
                case "tinyint":
                case "int":
                    return typeof(int);
                case "bigint":
                case "int64":
                case "timestamp":
                    return typeof(long);
                    case "long":
                    return typeof(long);
                case "datetimeoffset":
                case "datetime":
                case "date":
                    return typeof(DateTime?);
                case "uniqueidentifier":
                    return typeof(Guid);
                default:
                    throw new Exception("Unknown dbType: " +  dbType);
            }
        }

        public static Type GetSDSTypeFromSqlType(string dbType)
        {
            switch (dbType.ToLower(CultureInfo.InvariantCulture))
            {
                case "nvarchar":
                case "nchar":
                case "sysname":
                    return typeof(String);
                case "bit":
                    return typeof(Boolean);
                case "decimal":
                    return typeof(Decimal);
                case "int":
                    return typeof(Int32);
                case "long":
                    return typeof(Int64);
                case "datetimeoffset":
                case "datetime":
                case "date":
                    return typeof(DateTime);
                case "uniqueidentifier":
                    return typeof(Guid);
                default:
                    throw new Exception("Unknown dbType: " + dbType);
            }
        }

        /// <summary>
        /// Gives C# type names as text; "long" yields "Int64" while each other name yields a
        /// keyword or short type name.
        /// </summary>
        public static string GetTypeStringFromSqlType(string sqlType)
        {
            switch (sqlType.ToLower(CultureInfo.InvariantCulture))
            {
                case "sysname":
                case "nvarchar":
                case "nchar":
                    return "string";
                case "bit":
                    return "bool";
                case "decimal":
                    return "decimal";
                case "int":
                    return "int";
                case "long":
                    return "Int64";
                case "datetimeoffset":
                case "datetime":
                case "date":
                    return "DateTime";
                case "uniqueidentifier":
                    return "Guid";
                default:
                    throw new Exception("Unknown dbType: " + sqlType);
            }
        }

        /// <summary>
        /// Adds ? to every mapped type except string, the only name IsReferenceType recognises. So
        /// ("int", true) gives "int?", and ("nvarchar", true) stays "string".
        /// </summary>
        public static string GetTypeStringFromSqlType(string sqlType, bool isNullable)
        {
            var typeString = GetTypeStringFromSqlType(sqlType);

            if (isNullable && !IsReferenceType(typeString))
                typeString = typeString + "?";

            return typeString;
        }

        private static bool IsReferenceType(string type)
        {
            if (type == "string")
                return true;

            return false;
        }

        /// <summary>
        /// Upper-cases the first character and leaves the rest as is, so "orderId" becomes
        /// "OrderId"; an empty string throws.
        /// </summary>
        public static string MakePascalCase(string str)
        {
            return str.Substring(0, 1).ToUpper(CultureInfo.InvariantCulture) + str.Remove(0, 1);
        }

        /// <summary>
        /// Needs at least two characters. When the first two are already upper case they are
        /// treated as one unit and both lowered, so "IDNumber" becomes "idNumber", while "OrderId"
        /// becomes "orderId".
        /// </summary>
        public static string MakeCamelCase(string name)
        {
            if (name.Substring(0, 2) == name.Substring(0, 2).ToUpper(CultureInfo.InvariantCulture))
                return name.Substring(0, 2).ToLower(CultureInfo.InvariantCulture) + name.Substring(2);

            return name.Substring(0, 1).ToLower(CultureInfo.InvariantCulture) + name.Substring(1);
        }

        /// <summary>
        /// Lowers everything after the first character, so "hELLO wORLD" becomes "Hello world".
        /// </summary>
        public static string MakeSentenceCase(string str)
        {
            return str.Substring(0, 1).ToUpper(CultureInfo.InvariantCulture) + str.Remove(0, 1).ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns a trailing ? into a Nullable prefix, so "DateTime?" becomes "NullableDateTime";
        /// names without ? are returned unchanged.
        /// </summary>
        public static string MakeNullable(string type)
        {
            if (type.EndsWith("?"))
                return "Nullable" + type.Substring(0, type.Length - 1);

            return type;
        }
    }
}
