namespace IceShell.Apps.Adapters
{
    /// <summary>
    /// Names the home page a layout or user option belongs to: the shell's home page, in its
    /// classic (tile) or web (Kinetic) form, and the user's personal layout for each.
    /// </summary>
    internal static class HomePageType
    {
        internal const string ShellHomePage = "Shell";
        internal const string ClassicSubType = "Classic";
        internal const string KineticSubType = "Kinetic";
        internal const string PersonalLayoutID = "Personal";
        internal const string PersonalKineticLayoutID = "PersonalKinetic";

        internal static string GetCurrentHomepageType()
        {
            return ShellHomePage;
        }

        internal static string GetCurrentHomepageSubType(bool webHomePageMode)
        {
            return webHomePageMode ? KineticSubType : ClassicSubType;
        }

        internal static string GetCurrentPersonalLayoutID(bool webHomePageMode)
        {
            return webHomePageMode ? PersonalKineticLayoutID : PersonalLayoutID;
        }

        internal static bool IsKineticSubType(string homePageSubType)
        {
            return homePageSubType == KineticSubType;
        }
    }
}
