namespace IceShell.MarkdownSharp
{
    /// <summary>
    /// Switches that change how markdown is turned into HTML.
    /// </summary>
    public class MarkdownOptions
    {
        /// <summary>
        /// also fix URLs without angle brackets around them
        /// </summary>
        public bool AutoHyperlink { get; set; }

        /// <summary>
        /// treat newlines as hard breaks
        /// </summary>
        public bool AutoNewlines { get; set; }

        /// <summary>
        /// string to use for empty element suffix, such as " />"     
        /// </summary>
        public string EmptyElementSuffix { get; set; }

        /// <summary>
        /// add anchor tags around plain emails
        /// </summary>
        public bool LinkEmails { get; set; }

        /// <summary>
        /// disallow usage of * and _ around words for strong and em
        ///</summary>
        public bool StrictBoldItalic { get; set; }

        /// <summary>
        /// treat asterisk as literal in cases of intra-word emphasis
        /// </summary>
        public bool AsteriskIntraWordEmphasis { get; set; } 
    }
}
