/*
 * Splits a CSV file into several files with nearly equal numbers of rows, each starting with the
 * input's first line as its header. DoSplit checks the path and count, then runs the split on the
 * calling thread and reports bad arguments in a message box. RunCSVSplit can also receive a
 * BackgroundWorker to report progress in percent. It reads the input twice: a first pass counts
 * lines to size each output file, and a second pass rebuilds the lines character by character,
 * keeps one output file in memory and writes it once it is full. Lines end only at CR LF pairs, so
 * a lone CR or LF stays inside its line.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Brironix.DMT.UI
{
    class SplitImportFile
    {
        public static void DoSplit(string InputFile, int FileCount)
        {
            string ErrorMsg;
            if (ValidateArguments(InputFile, FileCount, out ErrorMsg))
            {
                // The null worker means no progress is reported.
                RunCSVSplit(InputFile, FileCount, null);
            }
            else
            {
                ShowError(ErrorMsg);
            }
        }

        /// <summary>
        /// Kept out of DoSplit so the WPF message box is loaded only when the arguments are wrong.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowError(string ErrorMsg)
        {
            MessageBox.Show(ErrorMsg, "DMT Import File Split");
        }

        /// <summary>
        /// Runs every check before returning, so all problems are reported together, one per line.
        /// For example, an empty path and a count of 0 give two lines. The existence check is
        /// skipped when the path is empty.
        /// </summary>
        private static bool ValidateArguments(string InputFile, int FileCount, out string ErrorMsg)
        {
            bool Result = true;
            StringBuilder errorMessage = new StringBuilder();

            if (string.IsNullOrEmpty(InputFile))
            {
                errorMessage.AppendLine("Input File not specified.");
                Result = false;
            }
            else if (!File.Exists(InputFile))
            {
                errorMessage.AppendLine("Input File not found.");
                Result = false;
            }

            if (FileCount < 1)
            {
                errorMessage.AppendLine("Invalid File Count entered.");
                Result = false;
            }

            ErrorMsg = errorMessage.ToString();
            return Result;
        }

        /// <summary>
        /// FileCount must be at least 1 because the row count is divided by it. A missing input
        /// file makes the method return without writing anything. The output files go beside the
        /// input, named after it with _1.csv, _2.csv and so on.
        /// </summary>
        public static void RunCSVSplit(string InputFile, int FileCount, BackgroundWorker _Worker)
        {
            string header = string.Empty;

            // Collects the characters of the line being read in the second pass.
            StringBuilder sb = new StringBuilder();
            if (File.Exists(InputFile))
            {
                int TotalLines = 0;
                int lines = 0;
                int CurrentFileLines = 0;

                StringBuilder newfilecontent = new StringBuilder();

                using (StreamReader sr = new StreamReader(InputFile))
                {
                    try
                    {
                        // First pass only counts CR LF pairs, plus a final line without one, so
                        // the rows per file can be worked out before any output is written.
                        while (sr.Peek() >= 0)
                        {
                            int ch = sr.Read();
                            // 13 and 10 are CR and LF. The LF is read here so that it is not
                            // examined again.
                            if ((ch == 13 && sr.Peek() == 10))
                            {
                                TotalLines++;
                                sr.Read();
                            }
                            else if (sr.Peek() < 0)
                            {
                                TotalLines++;
                            }

                        }
                    }
                    finally
                    {
                        sr.Close();

                    }
                }
                // After this step TotalLines counts data rows only: a header plus 10 rows gives 11
                // before and 10 after, whether or not the last row ends in CR LF.
                TotalLines--; //Decrementing the total count, to avoid counting its just an enternal or a new empty line
                // Rows per output file, rounded up. For example, 10 rows over 3 files gives 4, so
                // the files get 4, 4 and 2 rows. When rounding leaves no rows for the later files,
                // fewer files are written: 10 rows over 6 files gives 2 per file and only 5 files.
                int MaxRows = (int)Math.Ceiling((decimal)TotalLines / FileCount);
                using (StreamReader sr = new StreamReader(InputFile))
                {
                    try
                    {
                        bool HeaderLineRead = false;
                        int FileCounter = 1;
                        // For an input named orders.csv, the first output is orders_1.csv in the
                        // same folder.
                        string NewFileName = Path.Combine(Path.GetDirectoryName(InputFile), Path.GetFileNameWithoutExtension(InputFile)) + "_" + FileCounter + ".csv";

                        while (sr.Peek() >= 0)
                        {
                            char c = (char)sr.Read();
                            bool EndOfInput = false;

                            // A final line with no CR LF ending is closed at the end of the input,
                            // as if a pair followed it.
                            if (sr.Peek() < 0)
                            {
                                sb.Append(c);
                                c = '\r';
                                EndOfInput = true;
                            }
                            if (c == '\r')
                            {
                                if (sr.Peek() == '\n' || EndOfInput)
                                {
                                    // Reads the LF. At the end of the input nothing remains, and
                                    // this read returns -1.
                                    sr.Read();
                                    if (!HeaderLineRead)
                                    {
                                        // The first complete line becomes the header, kept so that
                                        // every later file can start with it.
                                        header = sb.ToString();
                                        newfilecontent.AppendLine(sb.ToString());
                                        HeaderLineRead = true;
                                    }
                                    else
                                    {
                                        // A row is added only while the current file has room and
                                        // fewer than TotalLines rows have been written.
                                        if (CurrentFileLines < MaxRows && lines < TotalLines)
                                        {
                                            newfilecontent.AppendLine(sb.ToString());
                                            lines++;

                                            int iPercentDone = 0;
                                            if (TotalLines != 0)
                                            {
                                                // For example, 3000 of 12000 rows gives 25. Progress
                                                // is reported only on every 1000th row and only when
                                                // a worker was passed in.
                                                iPercentDone = (lines * 100 / TotalLines);
                                            }
                                            if (lines % 1000 == 0)
                                            {
                                                if (_Worker != null)
                                                {
                                                    _Worker.ReportProgress(iPercentDone, "Progress");

                                                }
                                            }
                                            CurrentFileLines++;
                                        }
                                    }
                                    // A file is written once it holds MaxRows rows or the last
                                    // counted row has been added. For a header-only input MaxRows
                                    // is 0, so a file holding just the header is written at once.
                                    if (CurrentFileLines == MaxRows || lines == TotalLines)
                                    {
                                        SaveFile(NewFileName, newfilecontent.ToString());
                                        FileCounter++;
                                        NewFileName = Path.Combine(Path.GetDirectoryName(InputFile), Path.GetFileNameWithoutExtension(InputFile)) + "_" + FileCounter + ".csv";
                                        // A fresh buffer that starts with the header is prepared
                                        // only while more files are expected.
                                        if (FileCounter < FileCount + 1)
                                        {
                                            newfilecontent = new StringBuilder();
                                            newfilecontent.AppendLine(header);
                                            CurrentFileLines = 0;
                                        }
                                    }
                                    // The line buffer is cleared whether or not the row was
                                    // written.
                                    sb = new StringBuilder();
                                }
                                else
                                {
                                    sb.Append(c);
                                }
                            }
                            else
                            {
                                sb.Append(c);
                            }

                        }
                    }
                    finally
                    {
                        sr.Close();
                    }
                }

            }
        }

        private static void SaveFile(String filepath, String data)
        {
            // File.WriteAllText replaces any existing file at that path.
            File.WriteAllText(filepath, data);
        }
    }
}
