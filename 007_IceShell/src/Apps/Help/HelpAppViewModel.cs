using IceShell.Resources;

namespace IceShell.Apps.Help
{
    /// <summary>
    /// Help App View Model
    /// </summary>
    public class HelpAppViewModel
    {
        /// <summary>
        /// Parameterless so the XAML can create it as a DataContext.
        /// </summary>
        public HelpAppViewModel()
        {
        }

        /// <summary>
        /// Help Contents
        /// </summary>
        public string Contents
        {
            get { return IceShell.Resources.Strings.App_Help_Contents; }
        }

        /// <summary>
        /// Help Feature Summary
        /// </summary>
        public string FeatureSummary
        {
            get { return IceShell.Resources.Strings.App_Help_FeatureSummary; }
        }

        /// <summary>
        /// Help Knowledge On Demand
        /// </summary>
        public string KnowledgeOnDemand
        {
            get { return IceShell.Resources.Strings.App_Help_KnowledgeOnDemand; }
        }

        /// <summary>
        /// Help Tip of the Day
        /// </summary>
        public string TipOfTheDay
        {
            get { return IceShell.Resources.Strings.App_Help_TipOfTheDay; }
        }

        /// <summary>
        /// Help Brironix Web Home
        /// </summary>
        public string BrironixWebHome
        {
            get { return IceShell.Resources.Strings.App_Help_BrironixWebHome; }
        }

        /// <summary>
        /// Help Brironix Web Support
        /// </summary>
        public string EpicWebSupport
        {
            get { return IceShell.Resources.Strings.App_Help_EpicWebSupport; }
        }

        /// <summary>
        /// Help Epic Web
        /// </summary>
        public string EpicWeb
        {
            get { return IceShell.Resources.Strings.App_Help_EpicWeb; }
        }

        /// <summary>
        /// Help Education Courses
        /// </summary>
        public string EducationCourses
        {
            get { return IceShell.Resources.Strings.App_Help_EducationCourses; }
        }

        /// <summary>
        /// Help ELC
        /// </summary>
        public string ELC
        {
            get { return IceShell.Resources.Strings.App_Help_ELC; }
        }

        /// <summary>
        /// Help ELC tool tip
        /// </summary>
        public string ELC_Tooltip
        {
            get { return IceShell.Resources.Strings.App_Help_ELC_Tooltip; }
        }
    }
}
