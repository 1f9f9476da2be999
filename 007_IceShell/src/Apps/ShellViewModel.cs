namespace IceShell.Apps
{
    using static IceShell.Resources.Strings;
    using static System.String;

    /// <summary>
    /// View model <see cref="ShellView"/>.
    /// </summary>
    public class ShellViewModel : NotifyPropertyChangedBase
    {
        #region Fields

        private bool showAppServerInStatus;
        private bool showLanguageInStatus;
        private bool showUserInStatus;
        private bool showSolutionInStatus;
        private bool showWorkstationInStatus;

        private string appServer;
        private string language;
        private string solutionId;
        private string userId;
        private string workstationId;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellViewModel"/> class.
        /// </summary>
        public ShellViewModel()
        {
        }

        #endregion Construction
        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the AppServer shold be visible in the status bar.
        /// </summary>
        public bool ShowAppServerInStatus
        {
            get { return this.showAppServerInStatus; }
            set { this.RaiseAndSetIfChanged(ref this.showAppServerInStatus, value); }
        }

        /// <summary>
        /// Gets or sets the current application server.
        /// </summary>
        public string AppServer
        {
            get { return this.appServer; }
            // The second name also raises a change for AppServerStatusText, because that text is
            // derived from this value.
            set { this.RaiseAndSetIfChanged(ref this.appServer, value, "AppServer", "AppServerStatusText"); }
        }

        /// <summary>
        /// Gets the formated text for the current apppserver; ready to display in the status bar.
        /// </summary>
        public string AppServerStatusText
        {
            // A null server yields "header:  " with an empty value, for example "Server:  ".
            get { return FormatStatusText(StatusPanelText_AppServer, this.AppServer); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Language shold be visible in the status bar.
        /// </summary>
        public bool ShowLanguageInStatus
        {
            get { return this.showLanguageInStatus; }
            set { this.RaiseAndSetIfChanged(ref this.showLanguageInStatus, value); }
        }

        /// <summary>
        /// Gets or sets the current UI language.
        /// </summary>
        public string Language
        {
            get { return this.language; }
            // LanguageStatusText is raised along with Language so the bound status text refreshes.
            set { this.RaiseAndSetIfChanged(ref this.language, value, "Language", "LanguageStatusText"); }
        }

        /// <summary>
        /// Gets the formated text for the current UI language; ready to display in the status bar.
        /// </summary>
        public string LanguageStatusText
        {
            get { return FormatStatusText(StatusPanelText_Language, this.Language); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Solution Id shold be visible in the status bar.
        /// </summary>
        public bool ShowSolutionInStatus
        {
            get { return this.showSolutionInStatus; }
            set { this.RaiseAndSetIfChanged(ref this.showSolutionInStatus, value); }
        }

        /// <summary>
        /// Gets or sets the current solution id.
        /// </summary>
        public string SolutionId
        {
            get { return this.solutionId; }
            // The name "SolutionStatusText" must match the derived property or the status panel
            // will not update.
            set { this.RaiseAndSetIfChanged(ref this.solutionId, value, "SolutionId", "SolutionStatusText"); }
        }

        /// <summary>
        /// Gets the formated text for the current solution; ready to display in the status bar.
        /// </summary>
        public string SolutionStatusText
        {
            get { return FormatStatusText(StatusPanelText_Solution, this.SolutionId); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current user Id shold be visible in the status bar.
        /// </summary>
        public bool ShowUserInStatus
        {
            get { return this.showUserInStatus; }
            set { this.RaiseAndSetIfChanged(ref this.showUserInStatus, value); }
        }

        /// <summary>
        /// Gets or sets the current user id.
        /// </summary>
        public string UserId
        {
            get { return this.userId; }
            // UserStatusText is derived from UserId and is raised with it.
            set { this.RaiseAndSetIfChanged(ref this.userId, value, "UserId", "UserStatusText"); }
        }

        /// <summary>
        /// Gets the formated text for the current user; ready to display in the status bar.
        /// </summary>
        public string UserStatusText
        {
            get { return FormatStatusText(StatusPanelText_User, this.UserId); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current workstation Id shold be visible in the status bar.
        /// </summary>
        public bool ShowWorkstationInStatus
        {
            get { return this.showWorkstationInStatus; }
            set { this.RaiseAndSetIfChanged(ref this.showWorkstationInStatus, value); }
        }

        /// <summary>
        /// Gets or sets the current workstation Id.
        /// </summary>
        public string WorkstationId
        {
            get { return this.workstationId; }
            // WorkstationStatusText is raised with WorkstationId so the fallback text is
            // re-evaluated.
            set { this.RaiseAndSetIfChanged(ref this.workstationId, value, "WorkstationId", "WorkstationStatusText"); }
        }

        /// <summary>
        /// Gets the formated text for the current workstation; ready to display in the status bar.
        /// </summary>
        public string WorkstationStatusText
        {
            get
            {
                // A null, empty or whitespace id shows the "none" text instead of a blank value;
                // only the workstation panel has this fallback.
                var workstationText = IsNullOrWhiteSpace(WorkstationId) ? StatusPanelText_WorkStation_None : WorkstationId;
                return FormatStatusText(StatusPanelText_WorkStation, workstationText);
            }
        }
        #endregion Public Properties

        #region Private Helpers

        private static string FormatStatusText(string header, string text)
        {
            // The header and value are separated by a colon and two spaces, for example "User:
            // abc".
            return $"{header}:  {text}";
        }

        #endregion Private Helpers

    }
}
