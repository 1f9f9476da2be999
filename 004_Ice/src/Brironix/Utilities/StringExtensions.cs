using System;
using System.Configuration;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Brironix.Utilities
{
    /// <summary>
    /// Various string manipulation extension methods
    /// </summary>
    public static class StringExtensions
    {
        private static readonly CultureInfo ciKeyCompareCulture;

        /// <summary>
        /// Key comparisons use the culture named by the KeyCompareCulture app setting. A missing or
        /// empty setting, or "invariant" in any case, means the invariant culture. An unknown name
        /// throws CultureNotFoundException, which surfaces as TypeInitializationException on first
        /// use of this class.
        /// </summary>
        static StringExtensions()
        {
            ciKeyCompareCulture = CultureInfo.InvariantCulture;
            var cultureNameSetting = ConfigurationManager.AppSettings["KeyCompareCulture"];
            if (!string.IsNullOrEmpty(cultureNameSetting) && !string.Equals(cultureNameSetting, "invariant", StringComparison.OrdinalIgnoreCase))
            {
                ciKeyCompareCulture = CultureInfo.GetCultureInfo(cultureNameSetting);
            }
        }

        /// <summary>
        /// Replaces all forward slash (/) chars with backslash chars starting after the first two characters of the string
        /// </summary>
        /// <param name="str">This string</param>
        /// <returns>The modified string</returns>
        public static string FwdBackSlash(this string str)
        {
            // Leaves the first two characters untouched, so "//srv/share/a" becomes
            // "//srv\share\a". Strings shorter than two characters throw.
            return str.Substring(0, 2) + str.Substring(2).Replace("/", "\\");
        }

        /// <summary>
        /// Substring with bounds checking.
        /// The .NET implementation throws an exception if the length exceeds the source string length.
        /// </summary>
        public static string SubString(this string str, int start, int count)
        {
            if (str == null) throw new ArgumentNullException("str");
            if (start < 0) throw new ArgumentOutOfRangeException("Start position must be greater than or equal to zero");
            if (count < 1) throw new ArgumentOutOfRangeException("Number of characters must be greater than zero");
            // Only the length is clamped: "abcdef".SubString(4, 10) returns "ef". A start equal to
            // the length gives an empty string, and a start past the end still throws.
            return str.Substring(start, Math.Min(count, str.Length - start));
        }

        /// <summary>
        /// Returns the number of entries in a delimited string.
        /// </summary>
        public static int NumEntries(this string srcString, string delimiter)
        {
            // Only the first character of delimiter is used. A null or empty delimiter throws.
            return NumEntries(srcString, delimiter[0]);
        }

        /// <summary>
        /// Returns the number of entries in a delimited string.
        /// </summary>
        public static int NumEntries(this string srcString, char delimiter = ',')
        {
            int numEntries = 0;
            // Null, empty or whitespace-only input counts as zero entries. Otherwise the count is
            // delimiters plus one, so "a,,b" gives 3 and "a," gives 2.
            if (srcString == null || srcString.Trim().Length == 0)
                return 0;

            numEntries = 1;

            for (int i = 0; i < srcString.Length; i++)
            {
                if (srcString[i] == delimiter)
                    numEntries++;
            }
            return numEntries;
        }

        /// <summary>
        /// Return the specified entry from a delimited string. The first entry is position 0.
        /// </summary>
        public static string Entry(this string srcString, int index, string delimiter)
        {
            if (string.IsNullOrEmpty(delimiter))
                throw new ArgumentOutOfRangeException("Delimiter is not specified");
            // Only the first character of delimiter is used.
            return Entry(srcString, index, delimiter[0]);
        }

        /// <summary>
        /// Return the specified entry from a delimited string. The first entry is position 0.
        /// </summary>
        public static string Entry(this string sourceString, int index, char delimiter = ',')
        {
            if (index < 0) throw new ArgumentOutOfRangeException("Position is less than 0");

            // Empty entries are kept, so "a,,b".Entry(1) returns an empty string. A null source
            // throws.
            var sourceEntries = sourceString.Split(delimiter);
            if (index >= sourceEntries.Length)
                throw new ArgumentOutOfRangeException("Position is greater than number of delimited values");

            return sourceEntries[index];
        }

        /// <summary>
        /// Return a copy of source string with the specified entry replaced.
        /// </summary>
        /// <remarks>
        /// Use the extension method DelimitedReplace(). This
        /// version is retained for legacy support.
        /// </remarks>
        public static string Entry(this string sourceString, string newValue, int index, string delimiter)
        {
            // Only the first character of delimiter is used. An empty delimiter throws here.
            return Entry(sourceString, newValue, index, delimiter[0]);
        }

        /// <summary>
        /// Return a copy of the source string with a new value at the named position.
        /// </summary>
        /// <remarks>
        /// Use the extension method DelimitedReplace(). This
        /// version is retained for legacy support.
        /// </remarks>
        public static string Entry(this string sourceString, string newValue, int index, char delimiter = ',')
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("Position is less than 0");
            }

            var sourceEntries = sourceString.Split(delimiter);
            if (index >= sourceEntries.Length)
            {
                throw new ArgumentOutOfRangeException("Position is greater than number of delimited values");
            }

            sourceEntries[index] = newValue;
            // Rejoins with the same single delimiter, so the entry count is unchanged unless
            // newValue itself contains the delimiter.
            return string.Join(delimiter.ToString(), sourceEntries);
        }

        /// <summary>
        /// Return the position (zero based) within a delimited string of a specified value
        /// </summary>
        public static int Lookup(this string list, string search, string delimiter)
        {
            return Lookup(list, search, delimiter[0]);
        }

        /// <summary>
        /// Return the position (zero based) within a delimited string of a specified value
        /// Not Culture Specific
        /// </summary>
        public static int Lookup(this string list, string search, char delimiter = ',')
        {
            if (search == null || list == null)
                return -1;

            if (search.Length == 0 && list.Length == 0)
                return 0;

            // Entries are compared through Compare, which ignores case and trailing whitespace, so
            // "A ,b".Lookup("a") returns 0. Returns the first match, or -1 if none.
            var values = list.Split(delimiter);
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i].Compare(search) == 0)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Compares this string to the passed in value ignoring trailing whitespace
        /// </summary>
        /// <param name="thisString">Extension method this</param>
        /// <param name="str">The string to compare against</param>
        /// <param name="caseSensitive">Case sensitivity option</param>
        /// <returns>0 if equal, an integer less than (-1) if thisString is less than str, or an integer greater than 1</returns>
        public static int Compare(this string thisString, string str, bool caseSensitive = false) //Changed default comparison to case insensitive to match legacy behavior
        {
            // Only trailing whitespace is trimmed; leading whitespace still counts. Null sorts
            // before any string.
            var left = thisString == null ? null : thisString.TrimEnd();
            var right = str == null ? null : str.TrimEnd();
            return string.Compare(left, right, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Key comparison equals method
        /// </summary>
        /// <param name="str1">thisString</param>
        /// <param name="str2">string to compare</param>
        /// <returns>true if equal</returns>
        public static bool KeyEquals(this string str1, string str2)
        {
            // Ignores case and uses the configured key culture, so the result can differ between
            // installs with different KeyCompareCulture settings.
            return string.Compare(str1, str2, true, ciKeyCompareCulture) == 0;
        }

        /// <summary>
        /// Ignore case key comparison equals method
        /// </summary>
        /// <param name="str1">thisString</param>
        /// <param name="str2">string to compare</param>
        /// <returns>
        /// -1 when this string less than str1
        /// 0 when this string equals str2
        /// 1 when this string greater than str2
        /// </returns>
        public static int KeyCompare(this string str1, string str2)
        {
            return string.Compare(str1, str2, true, ciKeyCompareCulture);
        }

        /// <summary>
        /// Gets Culture used for key comparison
        /// </summary>
        public static CultureInfo KeyCompareCulture
        {
            get { return ciKeyCompareCulture; }
        }

        /// <summary>
        /// Replace a section of this string with another string
        /// </summary>
        /// <param name="string1">The initial string</param>
        /// <param name="string2">The string that will be replacing a section of the first string</param>
        /// <param name="start">The start index</param>
        /// <param name="length">The number of characters to remove</param>
        /// <returns>The new string</returns>
        public static string SubstringReplace(this string string1, string string2, int start, int length)
        {
            // Removes length characters at start and inserts string2 there, so
            // "abcdef".SubstringReplace("XY", 1, 3) gives "aXYef". Throws if start + length passes
            // the end of string1.
            return String.Concat(string1.Substring(0, start) + string2, string1.Substring((start + length)));
        }

        /// <summary>
        /// Implementation of string.Replace that allows comparison type
        /// </summary>
        /// <param name="str">this string</param>
        /// <param name="oldValue">the value to replace</param>
        /// <param name="newValue">the new value</param>
        /// <param name="comparison">the type of comparison</param>
        /// <returns>The new string</returns>
        public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            StringBuilder sb = new StringBuilder();

            int previousIndex = 0;
            // Matches are found left to right and never overlap, because the search resumes after
            // each match. Replacing "aa" with "b" in "aaa" gives "ba".
            if (oldValue == string.Empty)
                throw new ArgumentException("String cannot be of zero length.", "oldValue");
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        /// <summary>
        /// Determines whether this string matches the specified pattern
        /// </summary>
        /// <param name="str">string to match</param>
        /// <param name="pattern">pattern to match against</param>
        /// <param name="caseSensitive">case sensitive matching</param>
        /// <returns>true if the pattern is found in the source string</returns>
        public static bool Matches(this string str, string pattern, bool caseSensitive = false) //Defaults to case insensitive matching to match legacy behavior
        {
            // CultureInvariant keeps case-insensitive matching independent of the current culture.
            // The pattern is a regular expression, and an unanchored pattern matches anywhere in
            // str.
            RegexOptions options = RegexOptions.CultureInvariant;

            if (!caseSensitive)
            {
                options |= RegexOptions.IgnoreCase;
            }

            return Regex.IsMatch(str, pattern, options);
        }

        /// <summary>
        /// Returns true if the string begins with the given symbol.  
        /// </summary>
        /// <remarks>
        /// Will return false if the symbol is the null character.
        /// </remarks>
        public static bool StartsWithSymbol(this string str, char symbol)
        {
            if (str == null) return false;
            if (symbol == '\0') return false;

            return
                (str.Length > 0)
                && (str[0] == symbol);
        }

        /// <summary>
        /// Returns true if the string ends with the given symbol.
        /// </summary>
        /// <remarks>
        /// Will return false if the symbol is the null character.
        /// </remarks>
        public static bool EndsWithSymbol(this string str, char symbol)
        {
            if (str == null) return false;
            if (symbol == '\0') return false;

            var length = str.Length;

            return
                (length > 0)
                && (str[length - 1] == symbol);
        }

        public static bool WrapsWithSymbol(this string str, char symbol)
        {
            if (str == null) return false;
            if (symbol == '\0') return false;

            var length = str.Length;

            // At least two characters are required, so a string holding the symbol alone does not
            // count as wrapped.
            return
                (length > 1)
                && (str[0] == symbol)
                && (str[length - 1] == symbol);
        }

        public static bool Contains(this string str, string value, StringComparison comparisonType)
        {
            // Returns true for an empty value, because IndexOf finds it at position 0. A null str
            // throws.
            return -1 != str.IndexOf(value, comparisonType);
        }
    }
}
