/*
 * Turns the command-line string array into a case-insensitive name/value table, then copies the
 * known names into typed properties. The constructor walks the arguments once. It pairs each name
 * prefixed with -, -- or / with one of three things: an inline =value, the following unprefixed
 * token, or "true" when no value follows. ProcessArguments then runs once at the end of
 * construction, so every property is fixed before the caller sees the object. Apart from
 * HideResult and CryptographyRegime, properties can only be set during that pass. GetHelp returns
 * fixed usage text that does not depend on what was parsed.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Text;
using Brironix.DMT.Lib;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Processes the arguments passed to the application.
    /// </summary>
    public class Arguments
    {
        /// <summary>
        /// Collection of parameters passed to application
        /// </summary>
        private StringDictionary Parameters;

        /// <summary>
        /// Property for returning the parameter given the index
        /// </summary>
        public string this[string Param]
        {
            get
            {
                // StringDictionary stores keys lower-cased, so lookups such as this["User"] also
                // match -user or -USER. A missing key gives null, which ProcessArguments treats as
                // not supplied. A null Param makes ContainsKey throw ArgumentNullException.
                if (Parameters.ContainsKey(Param))
                {
                    return (Parameters[Param]);
                }
                return null;
            }
        }

        /// <summary>
        /// Property representing the amount of parameters stored
        /// </summary>
        public int Length
        {
            // Counts distinct names kept, not raw arguments: "-a x -a y" gives 1, because the
            // second value for a is dropped.
            get { return (Parameters.Count); }
        }

        /// <summary>
        /// UserName
        /// </summary>
        public string UserName
        {
            get;
            private set;
        }

        /// <summary>
        /// Password
        /// </summary>
        public string PassWord
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates that errored import log files should contain the detailed exceptions in the log file.
        /// </summary>
        public bool? LogDetailedException
        {
            get;
            private set;
        }

        /// <summary>
        /// Config Value
        /// </summary>
        public string ConfigValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if Single Sign On flag was passed
        /// </summary>
        public bool SingleSignOn
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if NoUI to be used
        /// </summary>
        public bool NoUI
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if Scripted Import should be run
        /// </summary>
        public bool Scripted
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if the result should be hidden
        /// </summary>
        public bool HideResult { get; set; }

        /// <summary>
        /// Indicates if Trace is Enabled
        /// </summary>
        public bool Trace
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates if Export is Enabled
        /// </summary>
        public bool Export
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the name of the BAQ to execute
        /// </summary>
        public string BAQ
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the name of the target file
        /// </summary>
        public string Target
        {
            get;
            private set;
        }

        //Indicates if field names should be used instead of display names (Labels)
        public bool UseFieldNames
        {
            get;
            private set;
        }

        //Indicates that it should log in using Azure AD
        public bool AzureAD
        {
            get;
            private set;
        }

        //Indicates the level of cryptography to be applied
        public string CryptographyRegime
        {
            get;
            set;
        }

        //Stores the path of input file
        public string InputFile
        {
            get;
            private set;
        }

        //Stores the number of files to split into
        public int FileCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Arguments(string[] Args)
        {
            // Filled only by the parsing loop below; the first value seen for a name wins and
            // later repeats are ignored.
            Parameters = new StringDictionary();

            // Valid parameters forms:
            // {-,/,--}param{ ,=}((",')value(",'))
            // Examples: 
            // -param1 value1 --param2 /param3="Test-:-work" 
            //   /param4=happy -param5 '--=nice=--'
            Regex Spliter = new Regex(@"^-{1,2}|^/|=",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Strips at most one quote character from each end, independently, so 'abc' and "abc"
            // both become abc, and a value quoted on one side only is also unwrapped; quotes
            // inside the value stay.
            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Holds a name that has been read but whose value may still arrive as the next
            // unprefixed token; null means nothing is pending.
            string parameter = null;
            string[] Parts;

            // Valid parameters forms:
            // {-,/,--}param{ ,=}((",')value(",'))
            // Examples: 
            // -param1 value1 --param2 /param3="Test-:-work" 
            //   /param4=happy -param5 '--=nice=--'
            foreach (string Txt in Args)
            {
                // Look for new parameters (-,/ or --) and a
                // possible enclosed value (=)
                Parts = Spliter.Split(Txt, 3);

                // Splitting with a limit of 3 cuts at a leading -, -- or / and at the first =,
                // leaving later = signs inside the value. "/p=a=b" gives ["", "p", "a=b"] (3
                // parts), "--p" gives ["", "p"] (2), and "value" gives one part. The empty first
                // element comes from the prefix match at position 0.
                switch (Parts.Length)
                {
                    // Found a value (for the last parameter 
                    // found (space separator))
                    case 1:
                        // A bare token counts as a value only when a name is pending; otherwise it
                        // is dropped.
                        if (parameter != null)
                        {
                            if (!Parameters.ContainsKey(parameter))
                            {
                                Parts[0] =
                                    Remover.Replace(Parts[0], "$1");

                                Parameters.Add(parameter, Parts[0]);
                            }
                            // Cleared even when the name already had a value, so the token is
                            // consumed either way and cannot attach to a later name.
                            parameter = null;
                        }
                        // else Error: no parameter waiting for a value (skipped)
                        break;

                    // Found just a parameter
                    case 2:
                        // The last parameter is still waiting. 
                        // With no value, set it to true.
                        if (parameter != null)
                        {
                            // A new name arrived before the previous one got a value, so the
                            // previous one is stored as a flag with the string "true".
                            if (!Parameters.ContainsKey(parameter))
                                Parameters.Add(parameter, "true");
                        }
                        // The new name now waits for a possible value in the next token.
                        parameter = Parts[1];
                        break;

                    // Parameter with enclosed value
                    case 3:
                        // The last parameter is still waiting. 
                        // With no value, set it to true.
                        if (parameter != null)
                        {
                            if (!Parameters.ContainsKey(parameter))
                                Parameters.Add(parameter, "true");
                        }

                        // The inline value belongs to this name at once, so it never waits for the
                        // next token.
                        parameter = Parts[1];

                        // Remove possible enclosing characters (",')
                        if (!Parameters.ContainsKey(parameter))
                        {
                            Parts[2] = Remover.Replace(Parts[2], "$1");
                            Parameters.Add(parameter, Parts[2]);
                        }

                        // Reset so a following bare token is not taken as a second value for this
                        // name.
                        parameter = null;
                        break;
                }
            }
            // In case a parameter is still waiting
            if (parameter != null)
            {
                // A name given as the last argument, such as a trailing "-NoUI", is stored as
                // "true".
                if (!Parameters.ContainsKey(parameter))
                    Parameters.Add(parameter, "true");
            }

            // Runs after all tokens are stored, so the typed properties see the complete table.
            ProcessArguments();
        }

        private void ProcessArguments()
        {
            // With no arguments every property keeps its default: strings null, flags false and
            // FileCount 0. DataProvider.LoadViaODBC is left untouched in that case.
            if (Length < 1) return;

            if (this["User"] != null)
            {
                UserName = this["User"];
            }

            if (this["Pass"] != null)
            {
                PassWord = this["Pass"];
            }

            if (this["ConfigValue"] != null)
            {
                ConfigValue = this["ConfigValue"];
            }

            // Null means the value was not given or is not a valid boolean. Only values
            // bool.TryParse accepts, such as True or false, set it. A bare -LogDetailedException
            // counts as true through its stored "true".
            LogDetailedException = null;
            bool blnLogDetailedException;

            if (this["LogDetailedException"] != null && bool.TryParse(this["LogDetailedException"], out blnLogDetailedException))
            {
                LogDetailedException = blnLogDetailedException;
            }

            // This flag and the ones below test only presence, not value: "-sso=false" still sets
            // SingleSignOn to true because the stored string is non-null.
            SingleSignOn = this["sso"] != null;

            // The setting is written to a static on DataProvider, not to this instance, and only
            // when at least one argument was given.
            DataProvider.LoadViaODBC = this["LoadViaODBC"] != null;

            NoUI = this["NoUI"] != null;

            AzureAD = this["AzureAD"] != null;

            // Copied as given, including null when absent; it has a public setter, so callers may
            // replace it later.
            CryptographyRegime = this["CryptographyRegime"];

            Trace = this["Trace"] != null;

            // Supplying a Source argument is what marks the run as scripted; its value is not
            // checked here.
            Scripted = this["Source"] != null;

            // HideResult starts equal to Scripted but has a public setter, so callers can change
            // it afterwards.
            this.HideResult = Scripted;

            //Export support
            Export = this["Export"] != null;

            if (this["BAQ"] != null)
            {
                BAQ = this["BAQ"];
            }

            if (this["Target"] != null)
            {
                Target = this["Target"];
            }

            UseFieldNames = this["UseFieldNames"] != null;

            if (this["Input"] != null)
            {
                InputFile = this["Input"];
            }

            if (this["Files"] != null)
            {
                int count = 0;
                // A value that does not parse as int, such as "ten" or a bare -Files (stored as
                // "true"), leaves FileCount at 0; negative numbers are accepted as given.
                if (int.TryParse(this["Files"], out count)) FileCount = count;
            }
        }

        /// <summary>
        /// Builds fixed usage text without reading the parsed values. Several listed options, such
        /// as -Import, -Delimiter and -PageSize, have no property here and can only be read through
        /// the indexer.
        /// </summary>
        public string GetHelp()
        {
            StringBuilder helpText = new StringBuilder();

            helpText.AppendLine("Usage: DMT.exe [options]");
            helpText.AppendLine("-User");
            helpText.AppendLine("Specifies the username to connect with");
            helpText.AppendLine();
            helpText.AppendLine("-Pass");
            helpText.AppendLine("Specifies the password to connect with");
            helpText.AppendLine();

            helpText.AppendLine("-ConfigValue");
            helpText.AppendLine("Specifies which config file should be used, if not specified then default.sysconfig is assumed");
            helpText.AppendLine();

            helpText.AppendLine("-sso");
            helpText.AppendLine("Specifies Single Sign On");
            helpText.AppendLine();

            helpText.AppendLine("-LogDetailedException");
            helpText.AppendLine("Specifies if the detailed exception should be included in the error log file. Valid values are True or False.Helpful when reporting error to Brironix");
            helpText.AppendLine();

            helpText.AppendLine("-NoUI");
            helpText.AppendLine("This will run DMT without a User Interface, this supports being run from a scheduled task");
            helpText.AppendLine();

            helpText.AppendLine("-Add");
            helpText.AppendLine("Indicates that records should be added");
            helpText.AppendLine();

            helpText.AppendLine("-Update");
            helpText.AppendLine("Indicates that records should be updated");
            helpText.AppendLine();

            helpText.AppendLine("-Delete");
            helpText.AppendLine("Indicates that records should be deleted");
            helpText.AppendLine();

            helpText.AppendLine("-Trace");
            helpText.AppendLine("This will enable tracing in Brironix");
            helpText.AppendLine();

            helpText.AppendLine("-LoadViaOdbc");
            helpText.AppendLine("Forces DMT to use ODBC to read import data, use if errors occur on data load");
            helpText.AppendLine();

            helpText.AppendLine("-ExportData");
            helpText.AppendLine("Exports format of all imports to specified file");
            helpText.AppendLine();

            helpText.AppendLine("-ExportDataFormat");
            helpText.AppendLine("Set to xml to export imports to xml rather than csv");
            helpText.AppendLine();

            helpText.AppendLine("-Delimiter");
            helpText.AppendLine("Sets delimiter for import files");
            helpText.AppendLine();

            helpText.AppendLine("-Import");
            helpText.AppendLine("Specifies the Import to run");
            helpText.AppendLine();

            helpText.AppendLine("-Source");
            helpText.AppendLine("Specifies the import source file");
            helpText.AppendLine();

            helpText.AppendLine("-Converter");
            helpText.AppendLine("Specifies the location of an assembly containing a method to convert the data before importing");
            helpText.AppendLine();

            helpText.AppendLine("-NoCompleteLog");
            helpText.AppendLine("When set to TRUE this will disable the Complete Log");
            helpText.AppendLine();

            helpText.AppendLine("-NoErrorLog");
            helpText.AppendLine("When set to TRUE this will disable the Error Log");
            helpText.AppendLine();

            helpText.AppendLine("-NoErrorInput");
            helpText.AppendLine("When set to TRUE this will disable the Error Input Log");
            helpText.AppendLine();

            helpText.AppendLine("-PlayList");
            helpText.AppendLine("Executes PlayList through command line with specified import source file");
            helpText.AppendLine();

            helpText.AppendLine("-PlayBook");
            helpText.AppendLine("Executes PlayBook through command line with specified import source file");
            helpText.AppendLine();

            helpText.AppendLine("-Export");
            helpText.AppendLine("When Export is set and Import is not, this tells DMT to perform a BAQ Export.");
            helpText.AppendLine();

            helpText.AppendLine("-BAQ");
            helpText.AppendLine("The name of the BAQ to run in BAQ Export mode.");
            helpText.AppendLine();

            helpText.AppendLine("-Target");
            helpText.AppendLine("The file path of the output file to create in BAQ Export Mode.");
            helpText.AppendLine();

            helpText.AppendLine("-PageSize");
            helpText.AppendLine("The number of records to read from the BAQ at a time.  Larger = faster.  Smaller = less memory.  Default 10000.");
            helpText.AppendLine();

            helpText.AppendLine("-UseFieldNames");
            helpText.AppendLine("Include this flag to use the BAQ Field Name rather than Field Label.");
            helpText.AppendLine();

            // The split example relies on the same parsing: -split becomes the flag "true", while
            // -input and -files carry inline values that fill InputFile and FileCount.
            helpText.AppendLine("Splitter Help ---");
            helpText.AppendLine();
            helpText.AppendLine("DMT can be used to split a CSV file into multiple files.");
            helpText.AppendLine("3 arguments must be supplied");
            helpText.AppendLine("This should follow the syntax ");
            helpText.AppendLine("-split -input=[InputFile] -files=[FileCount]");
            helpText.AppendLine("Example");
            helpText.AppendLine("-split -input=C:\\DMTDiff\\Input.csv -files=10");
            helpText.AppendLine("This will save the data from Input.csv in 10 new csv files in the same folder.");
            helpText.AppendLine("Following the format C:\\DMTDiff\\Input_XX.csv.");
            helpText.AppendLine();
            helpText.AppendLine("-split – required to run the split tool.");
            helpText.AppendLine("[InputFile] – The file you wish to split");
            helpText.AppendLine("[FileCount] – How many new CSV files you wish to create (Must be a number)");
            helpText.AppendLine();
            helpText.AppendLine("Paths can also be relative if they exist in the same folder as the application");
            helpText.AppendLine();

            return helpText.ToString();
        }
    }
}
