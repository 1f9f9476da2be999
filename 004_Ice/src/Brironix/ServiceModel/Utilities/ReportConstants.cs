namespace Brironix.ServiceModel.Utilities
{
    /// <summary>
    /// Specifies the default form type for a report.
    /// </summary>
    public enum DefaultFormType
    {
        /// <summary>
        /// No filter.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Filter by base.
        /// </summary>
        Base = 1,

        /// <summary>
        /// Filter by url.
        /// </summary>
        Url = 2
    }

    /// <summary>
    /// Describes options for the DefaultPaperSize and any other related settings
    /// </summary>
    public enum DefaultPaperSizeOptions
    {
        /// <summary>
        /// DefaultPaperSize and other related settings are calculated automatically.  This is the default option.
        /// </summary>
        Calculated = 0,

        /// <summary>
        /// DefaultPaperSize and other related settings are determined from the client printer in Windows.
        /// </summary>
        Printer = 1
    }
}
