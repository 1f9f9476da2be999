/*
 * Code-behind for the shell's Help page. The constructor hides the features link when no feature
 * summary home page is configured, fills in the About link text, and sets the education link's
 * visibility from the current session. It then subscribes to session changes so that visibility is
 * re-evaluated, and AppClosing removes that subscription. A single click handler dispatches on
 * each hyperlink's Tag to open help, dialogs, shell browser tabs or external processes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Ice.BO;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.Framework;
using Ice.Lib.UI;

namespace IceShell.Apps.Help
{
    /// <summary>
    /// Interaction logic for HelpApp.xaml
    /// </summary>
    public partial class HelpApp
    {
        public const string KEY = "help";
        private const string KnowledgeOnDemandUrl = "http://training-videos.example/";

        /// <summary>
        /// Default constructor
        /// </summary>
        public HelpApp()
        {
            InitializeComponent();

            //hide features link if not applicable
            if (AppSettingsHandler.GetValue(AppSettingsSections.MENU, "featureSummaryHomePage", "").Length == 0)
            {
                // Collapsed when the MENU section's featureSummaryHomePage setting is empty or
                // missing, since its default is an empty string.
                this.FeaturesTextBlock.Visibility = Visibility.Collapsed;
            }

            Session sess = BaseApp.SessionMgr.SessionCache.CurrentSession;
            AboutTextRun.Text = HelpAboutCaption.GetAboutLinkText(sess.ProductName, sess.MobileConnect);
            // Sets the initial visibility; CompanyPlantChanged later recomputes it through the
            // same helper.
            this.EduTextBlock.Visibility = DetermineEducationLinkVisibility(sess);

            if (BaseApp.SessionMgr != null)
            {
                // Must be paired with the removal in AppClosing; otherwise the session manager
                // keeps a reference to this page and keeps calling it after it closes.
                BaseApp.SessionMgr.CurrentSessionChanged += CompanyPlantChanged;
            }
        }

        /// <summary>
        /// Called when app is closing
        /// </summary>
        public override void AppClosing()
        {
            if (BaseApp.SessionMgr != null)
            {
                BaseApp.SessionMgr.CurrentSessionChanged -= CompanyPlantChanged;
            }

            base.AppClosing();
        }

        /// <summary>
        /// Gets the app title
        /// </summary>
        public override string Title
        {
            get { return IceShell.Resources.Strings.App_Common_Help; }
        }

        /// <summary>
        /// Gets the key that identifies this app
        /// </summary>
        public override string Key
        {
            get { return KEY; }
        }

        /// <summary>
        /// Handles all of the click events for the layout hyperlinks
        /// </summary>
        private void generalOptionClicked(object sender, RoutedEventArgs e)
        {
            string url;
            // The hyperlink's Tag string selects the action, and an unrecognized tag reaches
            // default and does nothing.
            string strOption = ((Hyperlink)sender).Tag.ToString();
            switch (strOption)
            {
                case "contents":
                    Ice.Lib.Help.ShowHelp(BaseApp.SessionMgr.SessionCache.CurrentSession, "", "", "");
                    break;
                case "features":
                    Ice.Lib.Help.ShowFeatureSummary(BaseApp.SessionMgr.SessionCache.CurrentSession);
                    break;
                case "tip":
                    this.openTipsDialog();
                    break;
                case "home":
                    // Each browser case calls SetUpDefaults for the current session before reading
                    // its Help URL property.
                    Ice.Lib.Help.SetUpDefaults(BaseApp.SessionMgr.SessionCache.CurrentSession);
                    url = Ice.Lib.Help.LinkHomeUrl;
                    if (url.StartsWith("www")) { url = "http://" + url; }
                    ShellApp.Load("browser", url, true, null);
                    break;
                case "support":
                    Ice.Lib.Help.SetUpDefaults(BaseApp.SessionMgr.SessionCache.CurrentSession);
                    ShellApp.Load("browser", Ice.Lib.Help.CustomerCenterUrl, true, null);
                    break;
                case "my":
                    Ice.Lib.Help.SetUpDefaults(BaseApp.SessionMgr.SessionCache.CurrentSession);
                    ShellApp.Load("browser", Ice.Lib.Help.OnlineSupportUrl, true, null);
                    break;
                case "about":
                    // Shown modally and disposed once the dialog returns.
                    using (Ice.Lib.About about = new Ice.Lib.About(BaseApp.SessionMgr.SessionCache.CurrentSession, false))
                    {
                        about.ShowDialog();
                    }
                    break;
                case "edu":
                    this.launchEduCoursesLaunchPad();
                    break;
                case "elc":
                    // This case uses SetUpLinks instead of SetUpDefaults; an empty or null
                    // LearningCenterUrl shows an error box and breaks out before Process.Start.
                    Ice.Lib.Help.SetUpLinks(BaseApp.SessionMgr.SessionCache.CurrentSession);
                    if (string.IsNullOrEmpty(Ice.Lib.Help.LearningCenterUrl))
                    {
                        LormevexMessageBox.Show(IceShell.Resources.Strings.App_Help_ELC_NotConfigured, IceShell.Resources.Strings.App_Help_Error,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        break;
                    }
                    Process.Start(Ice.Lib.Help.LearningCenterUrl);
                    break;
                case "knowledgeondemand":
                    // Opens the fixed constant with the system's default handler rather than the
                    // shell's browser app.
                    Process.Start(KnowledgeOnDemandUrl);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the tips of the day dialog
        /// </summary>
        private void openTipsDialog()
        {
            BaseApp.SessionMgr.openTipsDialog();
        }

        /// <summary>
        /// Launches the education courses launch pad 
        /// </summary>
        private void launchEduCoursesLaunchPad()
        {
            MenuDataSet menuData = BaseApp.SessionMgr.MenuDataManager.MenuData;
            // With no menu data or no menu, the launch pad is skipped without any message.
            if (menuData != null && menuData.Menu != null)
            {
                Ice.Lib.UI.EducationHelper.Launch(BaseApp.SessionMgr.SessionCache.CurrentSession, menuData.Menu);
            }
        }

        /// <summary>
        /// Handles CurrentSessionChanged by reading the session manager's current session again, so
        /// the education link follows whichever session is now current.
        /// </summary>
        private void CompanyPlantChanged(object sender, EventArgs e)
        {
            this.EduTextBlock.Visibility = DetermineEducationLinkVisibility(BaseApp.SessionMgr.SessionCache.CurrentSession);
        }

        private static Visibility DetermineEducationLinkVisibility(Session session)
        {
            // Collapsed rather than hidden, so the link takes no layout space when the session
            // cannot access education courses.
            return !EducationHelper.CanAccessEducationCourses(session) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
