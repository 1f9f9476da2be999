using System;
using System.Data;

namespace IceShell.Apps.Home
{
    /// <summary>
    /// Replaces tags of the form [type:value] in text with field values from a query result row.
    /// </summary>
    internal static class ShellMarkupHandler
    {
        private const char START_MARKUP_TOKEN = '[';
        private const char END_MARKUP_TOKEN = ']';
        private const char MARKUP_DELIM = ':';

        /// <summary>
        /// Resolves one tag per call and recurses until none remain. A tag that resolves to a value
        /// still holding a tag is expanded again, and a row index past the end replaces the tag
        /// with nothing.
        /// </summary>
        internal static string ParseStringMarkup(string SourceString, DataTable table, int rowNum)
        {
            // Check if the SourceString has any Markup tags
            if (!hasMarkupString(SourceString))
                return SourceString;

            // Get the markup string 
            string markupString = getMarkupString(SourceString);

            // Replace markupString found with actual field Value 
            SourceString = SourceString.Replace(markupString, convertMarkup(markupString, table, rowNum));

            // Are there any more markup tokens in the string?  Recurse through the rest of the string and convert the markup values.
            return ParseStringMarkup(SourceString, table, rowNum);
        }

        /// <summary>
        /// Same as the table overload but reads the given row directly.
        /// </summary>
        internal static string ParseStringMarkup(string SourceString, DataRow dataRow)
        {
            // Check if the SourceString has any Markup tags
            if (!hasMarkupString(SourceString))
                return SourceString;

            // Get the markup string 
            string markupString = getMarkupString(SourceString);

            // Replace markupString found with actual field Value 
            SourceString = SourceString.Replace(markupString, ConvertMarkup(markupString, dataRow));

            // Are there any more markup tokens in the string?  Recurse through the string and convert the markup values.
            return ParseStringMarkup(SourceString, dataRow);
        }

        private static bool hasMarkupString(string SourceString)
        {
            // Check if the SourceString has any Markup tags
            int firstBraceIndex = SourceString.IndexOf(START_MARKUP_TOKEN);
            // Uses the first ']' anywhere, so a ']' before the first '[' makes the text count as
            // having no tag.
            int lastBraceIndex = SourceString.IndexOf(END_MARKUP_TOKEN);
            if (firstBraceIndex < 0)
				return false;
			// Position of the first ':' at or after '['; when there is none this equals
			// firstBraceIndex - 1 and the check below fails. Example: "a[x:y]" gives 1 + 3 = 4.
			var colonIndex = SourceString.Substring(firstBraceIndex).IndexOf(MARKUP_DELIM) + firstBraceIndex;

			// A tag needs '[' before ']' with a ':' strictly between them; "[ab]" or "[:]" style
			// checks rely on this ordering.
			return ((!string.IsNullOrEmpty(SourceString)) && (firstBraceIndex >= 0) && (lastBraceIndex > firstBraceIndex) && (colonIndex > firstBraceIndex) && (colonIndex < lastBraceIndex));
        }

        private static string getMarkupString(string SourceString)
        {
            if (!hasMarkupString(SourceString))
                return null;
            int firstBraceIndex = SourceString.IndexOf(START_MARKUP_TOKEN);
            int lastBraceIndex = SourceString.IndexOf(END_MARKUP_TOKEN);
            // Takes from the first '[' through the first ']' inclusive, e.g. "Hi [LIKE:Cust]!"
            // yields "[LIKE:Cust]".
            return SourceString.Substring(firstBraceIndex, lastBraceIndex - firstBraceIndex + 1);
        }

        private static string convertMarkup(string MarkupString, DataTable table, int rowNum)
        {
            // Rows outside the table give null, which string.Replace treats as removing the tag.
            if (table.Rows.Count > rowNum)
                return ConvertMarkup(MarkupString, table.Rows[rowNum]);
            return null;
        }

        private static string ConvertMarkup(string MarkupString, DataRow dataRow)
        {

            // Re-extracts the tag so a caller passing surrounding text still gets only the first
            // tag.
            MarkupString = getMarkupString(MarkupString);

            if (string.IsNullOrEmpty(MarkupString))
                return null;

            // remove [ and ]
            MarkupString = MarkupString.Substring(1, MarkupString.Length - 2);

            // split markup into type and value
            string markupType = MarkupString.Substring(0, MarkupString.IndexOf(MARKUP_DELIM));
            // Everything after the first ':' is the value, so further colons stay in it.
            string markupValue = MarkupString.Substring(MarkupString.IndexOf(MARKUP_DELIM) + 1);

            // blank -- nothing to return
            if (markupValue == "")
                return null;

            // alias first then table.field
            if (markupType.Equals("LIKE", StringComparison.OrdinalIgnoreCase))
            {
                // LIKE matches the column's "Like" extended property against the value, ignoring
                // case; the first matching column wins.
                foreach (DataColumn col in dataRow.Table.Columns)
                {
                    string alias = col.ExtendedProperties["Like"].ToString();
                    if (alias.Equals(markupValue, StringComparison.OrdinalIgnoreCase))
                    {
                        object oResult = dataRow[col.ColumnName];
                        // DBNull and null both yield null, removing the tag from the text.
                        if (oResult == null || oResult == DBNull.Value)
                            return null;
                        return oResult.ToString();
                    }
                }
            }
            else
            {
                // otherwise get based on table.field
                string[] tf = markupValue.Split(new char[] { '.' });
                // Any other type is read as Table.Field; values without exactly one '.' find
                // nothing.
                if (tf.Length == 2)
                {
                    string table = tf[0];
                    string field = tf[1];

                    foreach (DataColumn col in dataRow.Table.Columns)
                    {
                        // Matches the column's TableID and FieldName extended properties, ignoring
                        // case.
                        string tableid = col.ExtendedProperties["TableID"].ToString();
                        string fieldid = col.ExtendedProperties["FieldName"].ToString();
                        if (tableid.Equals(table, StringComparison.OrdinalIgnoreCase)
                            && fieldid.Equals(field, StringComparison.OrdinalIgnoreCase))
                        {
                            return dataRow[col.ColumnName].ToString();
                        }
                    }
                }
            }

            // No matching column: the tag is removed.
            return null;
        }
    }
}
