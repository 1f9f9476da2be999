namespace Brironix.ServiceModel.Utilities
{
    /// <summary>
    /// Specifies the type of construct.
    /// </summary>
    public enum SpecialFolder
    {
        /// <summary>
        /// Values are ordinal; reordering changes any stored or transmitted numbers.
        /// </summary>
        Report,
        WebDeployment,
        ReportDefinition,
        CustomReportDefinition,
        UserData,
        CompanyData,
        NORVETRADeployment,
        Attachment,
        Installers
    }
}
