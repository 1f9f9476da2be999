using System;
using System.IO;
using System.Text;
using Brironix.DMT.Lib.Contracts;
using Brironix.DMT.Lib.Proxy;
using Brironix.ServiceModel.Channels;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Runs a BAQ on the application server page by page and writes its result to a CSV file.
    /// </summary>
    public static class BAQExport
    {
        private const int DefaultPageSize = 10000;

        /// <summary>A value holding any of these is written in quotes.</summary>
        private static readonly char[] QuotedChars = { ',', '"', '\r', '\n' };

        /// <summary>
        /// Writes the BAQ's fields as the header (their labels, or their names with
        /// useFieldNames) and one line per row. pageSize is the rows read per call (10000 when
        /// not given).
        /// </summary>
        public static void ExportData(DMTSession dmtSession, string baq, string target, bool useFieldNames, string pageSize)
        {
            if (string.IsNullOrEmpty(baq))
            {
                throw new ArgumentException("A BAQ export needs -BAQ=\"BAQ ID\".");
            }

            if (string.IsNullOrEmpty(target))
            {
                throw new ArgumentException("A BAQ export needs -Target=\"FullPath\".");
            }

            int rowsPerPage = DefaultPageSize;
            if (!string.IsNullOrEmpty(pageSize) && (!int.TryParse(pageSize, out rowsPerPage) || rowsPerPage < 1))
            {
                throw new ArgumentException("-PageSize must be a whole number above zero: " + pageSize);
            }

            using (var dmt = dmtSession.CreateImpl<DMTImpl>(ImplBase<DMTSvcContract>.UriPath))
            using (var writer = new StreamWriter(target, false, Encoding.UTF8))
            {
                int page = 1;
                bool more = true;
                bool headerWritten = false;
                while (more)
                {
                    BAQResultPage result = dmt.ExecuteBAQ(baq, rowsPerPage, page);

                    if (!headerWritten)
                    {
                        writer.WriteLine(JoinLine(useFieldNames ? result.FieldNames : result.FieldLabels));
                        headerWritten = true;
                    }

                    if (result.Rows != null)
                    {
                        foreach (string[] row in result.Rows)
                        {
                            writer.WriteLine(JoinLine(row));
                        }
                    }

                    more = result.HasMorePage;
                    page++;
                }
            }
        }

        private static string JoinLine(string[] values)
        {
            var line = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                {
                    line.Append(',');
                }

                string value = values[i] ?? string.Empty;
                if (value.IndexOfAny(QuotedChars) >= 0)
                {
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";
                }
                line.Append(value);
            }
            return line.ToString();
        }
    }
}
