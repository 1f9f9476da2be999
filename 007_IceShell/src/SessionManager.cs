using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Interop; // Needed for WindowInteropHelper (to make a WPF window owned by a WinForm)
using System.Windows.Media;

using Brironix.ServiceModel.Channels;
using Ice.BO;
using Ice.Contracts;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.Broadcast;
using Ice.Lib.Framework;
using Ice.Lib.Framework.Bridge;
using Ice.Lib.Framework.Bridge.TokenAndContext;
using Ice.Lib.Resources;
using Ice.Lib.SecRights;
using Ice.Lib.UI;
using Ice.Lib.UI.App;
using Ice.Proxy.BO;
using Ice.Proxy.Lib;
using Ice.UI;

using IceShell.Apps;
using IceShell.Apps.Adapters;
using IceShell.Apps.Controls;
using IceShell.Apps.Home;
using IceShell.Apps.HomePageWeb;
using IceShell.Properties;
using IceShell.Resources;

using Edition = Ice.License.Edition;
using LicenseType = Ice.Core.Session.LicenseType;
using SessionTokenType = Ice.Core.SessionTokenType;

namespace IceShell
{
	public class SessionManager : ILaunch
	{
		private readonly SessionCache sessionCache;
    private ColorTheme _colorPalette = new ColorTheme();
    private ColorTheme _userPalette = new ColorTheme();
		private MenuDataManager _menuDataManager;
		private string _lastMenuVisited = null;
		private string _startMenuID = null;
		private string _lastView  = null;
    private double _menuTreeZoomLevel = 0.0;
		private string _contentsView = null;
		private bool? _showLoadFormAnimation = null;
		private bool? _showMenuAnimation = null;
		private int? _tileDepth = null;

		private string userID;
    private SessionData sessionData = new SessionData();
		private IceShellLaunch menuLauncher;
		private bool multiPlant;
		private bool isolatedCompany;
		private bool globalSecurityManager;

		private UserFileDataSet.UserFileRow userRow;
		internal UserFileDataSet userDS;
		private UserFileImpl userBO;
		private MenuTabImpl menuTabBO;
		private Shell _shellApp;
		private string _searchProviders;
    private ShellEncrypter _shellEncrypter = new ShellEncrypter();
		private bool _launchedWithSession;
		private Dictionary<string, string> historyItems = new Dictionary<string, string>();
		private ImageHelper _imageHelper;
		private MenuTabDataSet menuTabDS;
		private CompanyContextData _currentCompany;
    /// <summary>
    /// This placeholder cannot match a real company ID, so the first SetColorPalette after logon
    /// always sets a new theme context.
    /// </summary>
    private string _currentCompanyIDForTheme = "@@will be initialized after logon@@";
		private string _currentTenant;
		private bool? webHomePageMode = null;
		private LoginTokenInformation homePageTokenInfo = null;

		/// <summary>
		/// Company IDs are matched without regard to case, so "ACME" and "acme" share one theme
		/// entry.
		/// </summary>
		private Dictionary<string, ColorTheme> _companyColorThemes = new Dictionary<string, ColorTheme>(StringComparer.InvariantCultureIgnoreCase);

		/// <summary>
		/// Static constructor
		/// </summary>
		static SessionManager()
		{
			// Remoting setup starts on a pool thread when the class is first used, so the
			// constructor does not wait for the remote session manager.
			ThreadPool.QueueUserWorkItem(
				state => SessionManagerClient.RemotingManager.GetSessionManager(initializeRemotingService: true));
		}

		/// <summary>
		/// Constructor with default session cache
		/// </summary>
		public SessionManager()
		{
      // The cache calls back into GetCachedSession when asked for a company session, so reuse and
      // creation rules live in this class.
      sessionCache = new SessionCache(GetCachedSession);
      
      LayoutManager = new LayoutManager(this);

      SetPropertiesFromCommandLineParameters();

      // These handlers are attached only in the public constructor; the test constructor leaves
      // session changes unhandled.
      sessionCache.CurrentSessionChanged += (_, e) => InitializeSession(e.NewSession);
      sessionCache.InitialSessionChanged += (_, e) => InitializeInitialSession(e.NewSession);
		}

    /// <summary>
    /// Constructor with session cache provided, for unit tests
    /// </summary>
    internal SessionManager(SessionCache sessionCache)
		{
			this.sessionCache = sessionCache;
      LayoutManager = new LayoutManager(this);
      SetPropertiesFromCommandLineParameters();
		}

    /// <summary>
    /// Occurs when a new session has been created.
    /// </summary>
    /// <remarks>
    /// Order of Events:
    /// 1) SessionInitialized
    /// 2) CurrentSessionChanged
    /// </remarks>
    public event EventHandler SessionInitialized;

    /// <summary>
    /// Occurs when a new session has been created or an existing session switched to.
    /// </summary>
    /// <remarks>
    /// Order of Events:
    /// 1) SessionInitialized
    /// 2) CurrentSessionChanged
    /// </remarks>
		public event EventHandler CurrentSessionChanged;

    /// <summary>
    /// Occurs when the History Items list is updated (change / remove / clear).
    /// </summary>
		public event EventHandler<HistoryChangeEventArgs> HistoryItemsChanged;

    /// <summary>
    /// Occurs when the company and / or plant has been changed (but not the appserver).
    /// </summary>
		public event EventHandler CurrentCompanyPlantChanged;

    /// <summary>
    /// Occurs when the user changes one or more 'Preferences' settings.
    /// </summary>
		public event EventHandler PreferencesChanged;

    /// <summary>
    /// Occurs when one or more session values are changed, whether via explicit change or via a plant/company switch.
    /// </summary>
    /// <remarks>
    /// Allows a BPM to check some of the new values and change their own app
    /// </remarks> 
    public event EventHandler SessionValuesChanged;

    /// <summary>
    /// Occurs when context item changes if a new view id is created.
    /// </summary>
    public event EventHandler<NewDiscoveryViewEventArgs> NewDiscoveryViewIdAvailable = null;

    /// <summary>
    /// Occurs when the Developer Mode setting changed (from start manager) 
    /// </summary>
    internal event EventHandler ToggleDeveloperMode;

    /// <summary>
    /// Gets the userID for session
    /// </summary>
		public string UserID { get { return userID; } }

    /// <summary>
    /// Gets or Sets the IceShell parent form
    /// </summary>
		public Shell ShellApp { get => _shellApp; set => _shellApp = value; }

		/// <summary>
    /// The current company / plant for the current session. This value is updated by
    /// the InitailizeSession method, within this class. When a current company change
    /// event is raised this property should be available for an caller to examine.
    /// </summary>
		private CompanyContextData CurrentCompanyContext
		{
			get => _currentCompany;
      set
      {
        // The event fires after _currentCompany is updated, so handlers that read
        // CurrentCompanyID see the new company. Assigning the same company and plant
        // raises nothing.
        bool changed = _currentCompany == null ||
            _currentCompany.CompanyID != value.CompanyID ||
            _currentCompany.PlantID != value.PlantID;
        _currentCompany = value;
        if (changed)
        {
          CurrentCompanyPlantChanged?.Invoke(this, EventArgs.Empty);
        }
      }
		}

    /// <summary>
    /// The current company context. 
    /// </summary>
		public string CurrentCompanyID => _currentCompany.CompanyID;

    /// <summary>
    /// The current plant context.
    /// </summary>
		public string CurrentPlantID => _currentCompany.PlantID;

		/// <summary>
		///  The current tenant context.
		/// </summary>
		public string CurrentTenantID => _currentTenant;

    /// <summary>
    /// EDD Url for the current company and plant.
    /// </summary>
    public string CurrentEddUrl => _currentCompany?.EddUrl;

    /// <summary>
		/// Gets the user file row for the current session
		/// </summary>
		public UserFileDataSet.UserFileRow UserRow => userRow;

    /// <summary>
    /// Has the user chosen to save the Shell settings, on exit. 
    /// </summary>
		public bool SaveSettingsOnExit => userRow.SaveSettings && userRow.CanChangeSaveSettings;

    /// <summary>
    /// Gets or sets the MenuTree Window's view level
    /// </summary>
    public double MenuTreeZoomLevel
    {
      get
      {
        // Zero means the value has not been read yet, so a stored zoom of 0.0 is read from
        // settings again each time.
        if (_menuTreeZoomLevel == 0.0) { _menuTreeZoomLevel = Properties.Settings.Default.MenuTreeZoomLevel; }
        return _menuTreeZoomLevel;
      }
      set
      {
        _menuTreeZoomLevel = value;
        Settings.Default.MenuTreeZoomLevel = value;
      }
    }

    /// <summary>
    /// Gets or sets the starting menu item
    /// </summary>
    /// <remarks>
    /// If startMenuID is not specified by command line argument, the program checks the value
    /// for a previously opened menu files. If that value is null, program defaults value to MAINMENU
    /// </remarks>
	  public string StartMenuID
		{
			get
			{
				// In IceExtend mode the start menu is always ICEEXT, whatever _startMenuID holds.
				if(IceExtend) { return "ICEEXT"; }
				if(!string.IsNullOrEmpty(_startMenuID)) { return _startMenuID; }
				return "MAINMENU";
			}
			set => _startMenuID = value;
		}

    /// <summary>
    /// Gets or sets the last menu visited
    /// </summary>
    public string LastMenuVisited
		{
			get
			{
        if(_lastMenuVisited == null) { _lastMenuVisited = Properties.Settings.Default.LastMenuFolderOpened; }
			  // An empty saved folder is treated as no folder, so callers only ever see null or a
			  // non-empty ID.
			  if(_lastMenuVisited == string.Empty) { _lastMenuVisited = null; }
				return _lastMenuVisited;
			}
			set
			{
				_lastMenuVisited = value;
				Properties.Settings.Default.LastMenuFolderOpened = value;
			}
		}

    /// <summary>
    /// Gets or sets the last view displayed,
    /// </summary>
    public string LastView
		{
			get { return _lastView ?? (_lastView = Properties.Settings.Default.LastViewDisplayed);}
			set
			{
				_lastView = value;
				Properties.Settings.Default.LastViewDisplayed = value;
			}
		}

    /// <summary>
    /// Gets or sets the contents view displayed
    /// </summary>
    public string ContentsView
		{
			get { return _contentsView ?? (_contentsView = Properties.Settings.Default.ContentsView);}
			set
			{
				_contentsView = value;
				Properties.Settings.Default.ContentsView = value;
			}
		}

    /// <summary>
    /// Gets the flag to skip homepage Kinetic UI url validation
    /// </summary>
    public bool SkipHomeUrlValidation => AppSettingsHandler.GetBoolean(AppSettingsSections.General, "SkipHomeUrlValidation", false);
  
    /// <summary>
    /// Gets the the Web HomePage Kinetic UI URL 
    /// </summary>
    public string HomePageUrl => AppSettingsHandler.GetValue(AppSettingsSections.General, WebHomePageToggler.HomePageUrlKey);

		/// <summary>
		/// Gets or sets a value that indicates whether this application will load the web home page (via admin config or a startup argument, etc.) 
		/// </summary>
		public bool WebHomePageMode 
		{ 
			get 
			{
				if (webHomePageMode != null)
					return webHomePageMode.Value;
				
				// Without an explicit override, the mode is on whenever a home page URL is
				// configured, even an empty one.
				return HomePageUrl != null;
			}
			set
			{
        webHomePageMode = value;
      }
		}

    /// <summary>
    /// Determines whether Windows Authentication was employed for the current user session.
    /// </summary>
    /// <returns>Returns true if Windows Authentication was used to authenticate the current user, false if not.</returns>
    public bool IsSSO => SessionManager.IsSingleSignOn;

    /// <summary>
    /// Gets or sets the SessionManager's instance of Shell Layout Manager.
    /// </summary>
    public LayoutManager LayoutManager { get; }

    /// <summary>
    /// Gets or sets whether the loading form should animate. 
    /// If this is not specified by command line parameter, the program checks for a setting
    /// previously saved from "options". If that value is null, default the value to true. 
    /// </summary>
    public bool? ShowLoadingFormAnimation
		{
			get
			{
				if (_showLoadFormAnimation == null)
				{
					_showLoadFormAnimation = Properties.Settings.Default.ShowLoadingFormAnnimation;
				}

				return _showLoadFormAnimation;
			}
			set
			{
				_showLoadFormAnimation = value;
				// Settings cannot store null; null is saved as true, matching the default of
				// showing the animation.
				Properties.Settings.Default.ShowLoadingFormAnnimation = value == null || value.Value; 
			}
		}

    /// <summary>
    /// Gets or sets whether the menu should animate.
    /// If this is not specified by command line parameter, the program checks for a setting
    /// previously saved from "options". If that value is null, default the value to true. 
    /// </summary>
    public bool? ShowMenuAnimation
		{
			get
			{
				if (_showMenuAnimation == null)
				{
					_showMenuAnimation = Properties.Settings.Default.ShowMenuAnimation;
				}
				return _showMenuAnimation;
			}
			set
			{
				_showMenuAnimation = value;
				Properties.Settings.Default.ShowMenuAnimation = value == null || value.Value;
			}
		}

    /// <summary>
    /// Gets or sets the HomePage tile depth.
    /// </summary>
    public int HomePageTileDepth
		{
			get
			{
				if (_tileDepth == null)
				{
					_tileDepth = Properties.Settings.Default.HomePageTileDepth;
				}

				// Checked a second time because the saved setting may itself be null; 3 is then
				// used.
				if (_tileDepth == null)
				{
					_tileDepth = 3;
				}
				
				return _tileDepth.Value;
			}
			set
			{
				_tileDepth = value;
				Properties.Settings.Default.HomePageTileDepth = value;
			}
		}

    /// <summary>
    /// Gets or sets the active search providers.
    /// </summary>
    public List<string> ActiveSearchProviders
		{
			get {
				List<string> searchProviders = new List<string>();
				// With nothing set, Google is the only provider. An empty string yields one empty
				// entry, because Split on "" returns a single element.
				if (_searchProviders == null)
				{
					searchProviders.Add("www.google.com");
				}
				else
				{
					foreach (string provider in _searchProviders.Split('|'))
					{
					    searchProviders.Add(provider);
					}
				}
				return searchProviders;
			}
			set {
				// Entries are joined with '|', the same separator the getter splits on; for
				// example ["a","b"] becomes "a|b". An empty list stores "", not null.
				string separator = "";
				_searchProviders = "";
				foreach (string provider in value)
				{
					_searchProviders = _searchProviders + separator + provider;
					separator = "|";
                }
			}
		}

		/// <summary>
		/// Gets the license type for the default session.
		/// </summary>
		public Session.LicenseType LicenseType => SessionCache.CurrentSession.License;

    /// <summary>
    /// Gets the colors for the most recent color palette that was chosen.
    /// </summary>
    /// <remarks>
    /// if the colors have not been set yet, get the predefined theme.    
    /// </remarks>
    public ColorTheme LastColorPalette
		{
			get
			{
				if (!_colorPalette.IsDefined)
          _colorPalette = ColorTheme.CreateFromPredefinedTheme();

				return _colorPalette;
			}
		}

    /// <summary>
    /// Gets the colors for the last color palette assigned to the user (via prefernces, the theme server, etc.)
    /// </summary>
    /// <remarks>
    /// If no palette has been chosen yet return the LastColorPalette.
    /// </remarks>
    public ColorTheme UserColorPalette
		{
			get
			{
				if (!_userPalette.IsDefined)
					return LastColorPalette;

				return _userPalette;
			}
		}

		internal void SetColorPalette(ColorTheme palette, string companyID)
		{
			// A null palette leaves both cached palettes and the theme context unchanged.
			if (palette == null) return;

			//cache the user's selected colors
			_userPalette = palette;

			//get colors to use for app (which may be different when web mode is enabled)
			if (WebHomePageMode)
				palette = ColorTheme.UpdateForWeb(palette);

      _currentCompanyIDForTheme = companyID;

			//cache the effective colors that should be displayed on screen
			_colorPalette = palette;

			// Setting ThemeContext to its current value would not raise the theme change, so the
			// context is first moved to a different value to force the handler to run again for
			// the same company.
			if (ThemeContextManager.Instance.ThemeContext.Equals(_currentCompanyIDForTheme))
			{
				// The Theme basedOn resource should equal to the last color palette resource when trying to switch to the same theme,
				// otherwise, the theme changed handler will not be invoked to update the colors for the UI.
				ThemeContextManager.Instance.ThemeContext = "settings_changed";
      }

      // The effective palette is stored in _colorPalette before this assignment, since the
      // theme-changed handler reads it.
      ThemeContextManager.Instance.ThemeContext = _currentCompanyIDForTheme;

			ShellApp.ApplyPaletteColors();
		}

    private void LoadCompanySpecificColorPalettes(UserOptionsDataSet userOptions)
    {
      if (userOptions is null) return;

      // Themes loaded earlier are dropped first so a company whose options row was deleted does
      // not keep its old theme.
      _companyColorThemes.Clear();

      foreach(var userOption in userOptions.UserOptions)
      {
        UpdateColorPalette(userOption.CompanyID, ColorTheme.CreateFromUserRow(userOption));
      }
    }

    /// <summary>
    /// Update the Color Palette
    /// </summary>
    /// <param name="companyID">CompanyID</param>
    /// <param name="theme">Color Theme</param>
    internal void UpdateColorPalette(string companyID, ColorTheme theme)
    {
      _companyColorThemes[companyID] = theme;
    }

    /// <summary>
    /// Get the user's default ColorTheme in case there is no custom ColorTheme for the current company.
    /// </summary>
    /// <returns>Return the company default color theme if it exists otherwise the current color theme.</returns>
    private ColorTheme GetDefaultUserPalette()
    {
      // The entry keyed by the empty company ID holds the user's default palette for companies
      // that have no theme of their own.
      if (_companyColorThemes.TryGetValue(string.Empty, out var defaultPalette)) return defaultPalette;
      return _colorPalette;
    }

    internal bool CompanySpecificThemeExists(string companyID) => _companyColorThemes.ContainsKey(companyID);

    internal IEnumerable<string> CompanySpecificPalettes => _companyColorThemes.Keys;

    /// <summary>
    /// Reload the ColorPalette for the specified CompanyID
    /// </summary>
    /// <param name="newCompanyID"></param>
    internal void ReloadColorPalette(string newCompanyID)
    {
      // A company's own theme wins; otherwise the empty-key default is used. If neither exists,
      // the current palette is left as it is.
      if (_companyColorThemes.TryGetValue(newCompanyID, out var companySpecificPalette))
      {
        SetColorPalette(companySpecificPalette, newCompanyID);
        return;
      }

      // The default is applied under the empty company ID, so the theme context records that no
      // company-specific theme is active.
      if (_companyColorThemes.TryGetValue(string.Empty, out var defaultUserPalette)) 
        SetColorPalette(defaultUserPalette, string.Empty);
    }

    public static bool CanChangeUser(UserFileDataSet.UserFileRow userRow)
    {
      // Users who require SSO, and sessions signed in with Windows authentication, cannot switch
      // user.
      return !(userRow.RequireSso || SessionManager.IsSingleSignOn);
    }

    /// <summary>
    /// Determines whether Windows Authentication was employed for the current user session.
    /// </summary>
    /// <returns>Returns true if Windows Authentication was used to authenticate the current user, false if not.</returns>
		public static bool IsSingleSignOn { get { return Ice.Security.Authentication.IsWindows(AppSettingsHandler.AuthenticationMode); } }

		/// <summary>
		/// The helper class responsible for reading menu data
		/// </summary>
		public MenuDataManager MenuDataManager
		{
			get
			{
        if (this._menuDataManager == null)
					this._menuDataManager = new MenuDataManager(this);

				return this._menuDataManager;
			}
		}

		/// <summary>
    /// Provides easy access to IceShellLaunch
    /// </summary>
		public IceShellLaunch MenuLauncher { get => menuLauncher; set => menuLauncher = value; }

    /// <summary>
    /// Determines whether the current user can pre-load tabs.
    /// </summary>
		public bool CanPreloadTabs => userRow.SecurityMgr || userRow.UseInternalWebBrowser;

    /// <summary>
    /// Determines whether the current user can maintain favorite programs.
    /// </summary>
    public bool CanMaintainFavPrograms => userRow.CanMaintainFavPrograms;

    /// <summary>
    /// Determines whether the current session is running in IceExtend mode.
    /// </summary>
    public bool IceExtend => SessionCache.CurrentSession.EditionID == Edition.IceExtend;

    /// <summary>
    /// Determines whether translation features should be hidden, based on licencesing or launch mode.
    /// </summary>
    public bool TransInVisibility => IceExtend || !SessionCache.CurrentSession.CanTranslate;

    /// <summary>
    /// Determines whether the current user can publish shell settings to other users.
    /// </summary>
    public bool CanPublishLayout => userRow.CanPublishLayout;

    /// <summary>
    /// Gets the history items: hash of MenuID / MenuDesc
    /// </summary>
    public Dictionary<string, string> HistoryItems => historyItems;

    /// <summary>
    /// Returns the Tabs (from Monitor) for the current user.
    /// </summary>
    public MenuTabDataSet CurrentSessionMenuTabs
    {
      get
      {
        // Tabs are fetched once per user and cached. During a menu restart nothing is fetched, so
        // the result may be null.
        if (menuTabDS is null &&
            !menuLauncher.RestartingMenu)
        {
          // Single quotes are doubled so a user ID containing an apostrophe stays inside the
          // filter literal.
          menuTabDS = menuTabBO.GetRows($"UserId = '{userID?.Replace("'", "''")}'", 0, 0, out _);
          fixMenuTabData();
        }

        return menuTabDS;
      }
    }

    /// <summary>
    /// Gets or sets the session cache
    /// </summary>
    public SessionCache SessionCache => sessionCache;

    /// <summary>
    /// Helper class to retrieve images
    /// </summary>
    public ImageHelper ImageHelper
    {
      get
      {
        if (_imageHelper is null)
        {
          _imageHelper = new ImageHelper(new Ice.Lib.FileStore(BaseApp.SessionMgr.SessionCache.CurrentSession));
        }

        return _imageHelper;
      }
    }

    /// <summary>
    /// Returns the Ice Logo, null when no logo is present for the current tenant.
    /// </summary>
    public ImageSource LogoImage
    {
      get
      {
        byte[] data = this.LayoutManager.GetCurrentCompanySiteLogo();
        // The company or site logo wins; the theme's logo is only a fallback.
        if (data is null && _colorPalette is not null)
        {
          data = _colorPalette.AppLogoBlob;
        }

        if (data == null) return null;

        // Corrupt logo bytes show an error and give no logo instead of breaking the shell.
        try
        {
          return UIHelper.ConvertByteArrToBitmapSource(data);
        }
        catch (Exception ex)
        {
          ExceptionBox.Show(ex, Strings.App_Settings_InvalidLogo);
          return null;
        }
      }
    }

    /// <summary>
    /// Stores the Sub App Id that the caller wants this instance of @IceShell to launch.  This isn't set at logon, but
    /// will often be set on any work divisions or when the caller redirects from launching a different shell instance
    /// </summary>
    public string SubAppId { get; set; }

    /// <summary>
    /// Used for supporting hot start.  Callers begin by loading a previous Layout ID. This will support auth pass through tokens and be shared between
    /// the different ice task apps.
    /// </summary>
    public string LayoutId { get; set; }

    /// <summary>
    /// Application mode. e.g. Kinetic, LandingPage, etc.
    /// </summary>
    public string AppMode { get; set; }

    /// <summary>
    /// Gets a token for the current instance of @IceShell which can be used for authentication for launching
    /// other instances of Ice
    /// </summary>
    internal string CurrentToken => GetNewLoginToken()?.TokenValue ?? "";

    /// <summary>
    /// Gets the token information to use for the Home Page URL
    /// </summary>
    /// <remarks>NOTE: If an explicit token has not been requested previously, get a new one. (For example, when running kinetic, the current login is most likely
    /// cookie-based and the HomePageTokenInfo will be null and will need to created)</remarks>
    internal LoginTokenInformation HomePageTokenInfo
    {
      // The token is created on first use and cached until it is set to null, which ChangeUser
      // does so the next request uses the new user.
      get => homePageTokenInfo ?? (homePageTokenInfo = GetNewLoginToken());
      set { homePageTokenInfo = value; }
    }

    internal LoginTokenInformation GetNewLoginToken()
        {
      //Kinetic UI will have logged in to the instance using an access token.  The scenarios for this are:
      //1. If redirecting from the old Classic UI.  
      //2. When using external multi-instances.
      //2. The user logs into the Classic UI and then clicks on the Kinetic page (when this is supported by product.)
      //Since access tokens are used, there is no need to call the Token Service
      if(AutoLogOnInformation.SessionTokenType != SessionTokenType.NoToken)
      {
        var accessToken = SessionCache.CurrentSession.GetAccessTokenInfo(refresh: false) as Ice.Core.AccessTokenInfo;
        if (accessToken == null) return null;

        var seconds = accessToken.ExpiresOn.LocalDateTime - DateTime.Now;
        
        return new LoginTokenInformation(accessToken.AccessToken, (int)seconds.TotalSeconds);
      }

      //Either the cookie or the symmetric key was used to authenticate the last time, and since we don't have access to the 
      //password any longer, we need a new token.  Request one from the Token Service
      return GetTokenUsingERPTokenService();
    }

    private LoginTokenInformation GetTokenUsingERPTokenService()
    {
      TokenServiceImpl tokenServiceImpl = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<TokenServiceImpl>(this.sessionCache.CurrentSession, ImplBase<TokenServiceSvcContract>.UriPath);

      TokenServiceDataSet dataSet = null;
      try
      {
        dataSet = tokenServiceImpl.GetAccessToken(Guid.Empty, "secret", "default");
      }
      catch (Exception e)
      {
        throw e;
      }

      // No rows means no token, so the method returns null and does not throw.
      if (dataSet != null && dataSet.TokenService.Rows.Count > 0)
      {
        return new LoginTokenInformation(dataSet.TokenService[0].AccessToken, dataSet.TokenService[0].ExpiresIn);
      }

      return null;
    }


    /// <summary>
    /// Gets whether the session was launched with session parameters/
    /// </summary>
    internal bool LaunchedWithSession
		{
			get => _launchedWithSession;
      // This setter ignores the value given; once set, the flag stays true.
      set => _launchedWithSession = true;
    }

    /// <summary>
    /// Gets the companies for the shell.
    /// </summary>
    internal SessionData SessionData => sessionData;


    /// <summary>
    /// Gets or Sets Developer Mode (aka Customize Mode)
    /// </summary>
    internal bool DeveloperMode
		{
			get
			{
        // Developer mode is on only when the session allows customising and holds a "Customizing"
        // value that parses as true.
        return SessionCache.CurrentSession.CanCustomize &&
               SessionCache.CurrentSession.ContainsKey("Customizing") &&
               bool.TryParse(SessionCache.CurrentSession["Customizing"].ToString(),
                             out var isDevModeOn) && isDevModeOn;
			}
      set
      {
        // The event is raised even when the session cannot customise and nothing was stored.
        if (SessionCache.CurrentSession.CanCustomize)
        {
          SessionCache.CurrentSession["Customizing"] = value;
        }

        ToggleDeveloperMode?.Invoke(this, EventArgs.Empty);
      }
    }

    internal void LastColorPaletteReset()
    {			
		  SetColorPalette(new ColorTheme(), string.Empty);
	  }

    internal MenuPositioner MenuPositioner { get; set; }

    /// <summary>
    /// Save the user settings for the session manager
    /// </summary>
    /// <param name="suspendOnError">If this value is false, the program catches any error quietly (i.e. No Error Message)
    /// when fail to save user settings/history. Added this option because we don't want users to
    /// see any error when the sessionmanager try to save user settings on exit of the session. </param>
    public void saveUserSettings(bool suspendOnError = true)
    {
      // Without an initial session there is no logged-on user to save for.
      if (SessionCache.InitialSession is null) return;

      if (!suspendOnError) menuLauncher.DontSuspend();

      // Saving favourites may fail on security rights; that failure is swallowed so the remaining
      // settings are still saved.
      try
      {
        LayoutManager.FavoritesManager.SaveFavorites();
      }
      catch
      {
        // Never pop up security error messages when trying to save user shell settings
      }

      if (!WebHomePageMode)
        saveHistory();

      string visitedMenu;
      // Folder IDs longer than 8 characters are saved as empty, as are null ones.
      if (LastMenuVisited == null)
        visitedMenu = "";
      else if (LastMenuVisited.Length > 8)
        visitedMenu = "";
      else
        visitedMenu = LastMenuVisited;

      userBO.SaveSettings(
        userRow.UserID,
        SaveSettingsOnExit,
        SessionCache.CurrentSession.CompanyID,
        userRow.ViewFavoriteBar,
        userRow.ViewTreeOnly == 2 /* Viewtree */,
        userRow.ViewStatusBar,
        userRow.ViewStatusPanelCompany,
        userRow.ViewStatusPanelLanguage,
        userRow.ViewStatusPanelPlant,
        userRow.ViewStatusPanelServer,
        userRow.ViewStatusPanelUserID,
        userRow.ViewStatusPanelWorkstationID,
        userRow.ViewStatusPanelSolutionID,
        userRow.WinX,
        userRow.WinY,
        userRow.WinWidth,
        userRow.WinHeight,
        userRow.ListViewMode,
        visitedMenu,
        SessionCache.CurrentSession.PlantID,
        SessionCache.CurrentSession.WorkstationID,
        userRow.CurFolderSeq,
        userRow.MaxGroupsFavorites,
        userRow.MaxGroupsSystemMenu,
        userRow.ThemeID,
        userRow.DisableTheming,
        userRow.DefaultFormType);

      // Local settings are written only when the user chose to save on exit; otherwise they are
      // reset to their defaults.
      if (SaveSettingsOnExit)
      {
        Settings.Default.SearchProviders = _searchProviders;
        MenuPositioner.SaveShellUserSettings(Settings.Default);
        Settings.Default.Save();
      }
      else
        Settings.Default.Reset();
    }

    internal void SaveShellUserSettingsForCompany(string companyID, ColorTheme theme)
    {
      UserOptionsDataSet.UserOptionsRow dataRow = LayoutManager.UserOptionsManager.GetOrCreateUserOptionsRow(companyID);

      // The options row is created even for an undefined theme, but colours are written only when
      // the theme is defined.
      if(theme.IsDefined)
        theme.SaveUserOptionsRow(dataRow);

      UpdateColorPalette(companyID, theme);
      MenuPositioner.SaveShellUserSettings(Settings.Default);
      SaveUserOptions();
    }

    internal void DeleteShellUserSettingsForCompany(string companyID)
    {
      LayoutManager.UserOptionsManager.DeleteUserOptionRowForCompany(companyID);
      this.SaveUserOptions();
      _companyColorThemes.Remove(companyID);
    }

    internal void SaveUserOptions()
    {
      LayoutManager.UserOptionsManager.UpdateUserOptions();
    }

    /// <summary>
    /// Adds and clears the history for the MenuTree.
    /// </summary>
    /// <param name="menuRow"></param>
    public void AddHistoryItem(MenuDataSet.MenuRow menuRow)
    {
      //History is based on minimum menu level with link as default
      Dictionary<string, string> newHistoryItems = new Dictionary<string, string> { { menuRow.MenuID , menuRow.MenuDesc} };

      foreach (KeyValuePair<string, string> historyItem in historyItems)
      {
        if(historyItem.Key != menuRow.MenuID && newHistoryItems.Count < 20)
        {
          newHistoryItems.Add(historyItem.Key, historyItem.Value);
        }
      }
      historyItems = newHistoryItems;

      HistoryItemsChanged?.Invoke(this, new HistoryChangeEventArgs() { Action = HistoryAction.Add, MenuId = menuRow.MenuID,
        MenuDescription = menuRow.MenuDesc });
    }

    public Session GetCachedSession(string appServerUrl, 
      string companyID, string plantID, bool canReuseSession)
    {
      // We could get called when changing company.
      if (String.IsNullOrEmpty(companyID)) return SessionCache.CurrentSession;

			/* We need the app server URL so that we can authenticate to the right app server to get the session. */
			if (String.IsNullOrEmpty(appServerUrl))
        appServerUrl = SessionCache.InitialSession.AppServer;

      // Find existing cached session, if any
      foreach (Session existingSession in SessionCollection.Current)
      {
        // Plant is ignored when plantID is empty, so any plant of the matching server and company
        // is reused.
        if (SessionManager.IsMatchingSession(existingSession, appServerUrl, companyID, plantID, true, out _))
        {
          return existingSession;
        }
      }

			/* Session does not exist, create new one. */
			Session newSession = null;
			try
			{
				bool createdNewSession;
				newSession = GetSession(appServerUrl, out createdNewSession);
				if (newSession == null)
					return null;

				// An existing session for the same server is cloned when the user may hold several
				// sessions. Otherwise the single session is switched in place, which needs the
				// user's consent to close forms.
				if (!createdNewSession)
				{
          if(userRow.AllowMultipleSessions)
          {
            newSession = newSession.Clone(LicenseType.Named, companyID, plantID);
          }
          else
          {
            // User is reusing existing session.
            // see if they are willing to close their other forms...
            if (canReuseSession)
            {
              return reuseSession(newSession, companyID, plantID);
            }
            // Reuse not allowed by the caller, so no session is returned.
            return null;
          }
        }

				// Otherwise this is a new session, set the proper company.
				newSession.CompanyID = companyID;

        if (!string.IsNullOrEmpty(plantID))
          newSession.PlantID = plantID;

        // Any SystemMonitor value is carried over from the current session, replacing the one in
        // the new session.
        if(SessionCache.CurrentSession.ContainsKey("SystemMonitor"))
        {
          if(newSession.ContainsKey("SystemMonitor")) newSession.Remove("SystemMonitor");
          newSession["SystemMonitor"] = SessionCache.CurrentSession["SystemMonitor"];
        }

        addSessionToCollection(newSession);
        Startup.SetupPlugins(newSession);

        return newSession;
      }
      catch (Exception ex)
      {
        ExceptionBox.Show(ex);
        // A session created before the failure is disposed and not left half set up.
        if (newSession != null)
					newSession.Dispose();

        return null;
      }
    }

    public void LaunchStartupManager()
    {
      WinFormsManager.MainForm.SafeInvoke(
        () => { Ice.Lib.Startup.Start(SessionCache.CurrentSession, true, false); });
    }

    public bool ChangeUser(string userId = null, string additionalKey = null)
    {
      if (!SessionManager.CanChangeUser(BaseApp.SessionMgr.UserRow))
        return false;

      this.saveUserSettings();

			// Preload the userID if provided.
      var logon = new LoginWindow(SessionCache.InitialSession, userId, !string.IsNullOrEmpty(userId));

      // Schedules the LoginWindow as owned by the WinFrom so the LoginWindow is modal to the app
      var wih = new WindowInteropHelper(logon) { Owner = WinFormsManager.MainForm.Handle };

      // Only an explicit true counts as success; false and null both leave the current user in
      // place.
      bool? result = ShowLoginDialog(logon);

      if (result == true)
      {
        WinFormsManager.CloseOpenWinForms();

        ShellApp.CloseAllForms();

        SessionCache.CurrentSession = logon.NewSession;
        SessionCache.CurrentSession.OnSessionChanged(Session.SessionChangedItem.UserLogon);

        userID = SessionCache.CurrentSession.UserID;
        LayoutManager.Clear();
        this.loadUserSettings(this.userID, true);

				//Release Session objects associated with other Users
				for (int sessionIndex = SessionCollection.Current.Count - 1; sessionIndex >= 0; sessionIndex--)
				{
					if (SessionCollection.Current[sessionIndex].UserID != SessionCache.CurrentSession.UserID)
					{
						dropSessionFromCollection(SessionCollection.Current[sessionIndex]);
					}
				}
        SecRightsHandler.ClearCache();

        if (this.WebHomePageMode)
        {
          WebHomePageToggler.SetWebHomePageFeatureFlag(SessionCache.CurrentSession);
        }

        HomePageTokenInfo = null;  //Do this so that new tokens are generated with the new user information
        ShellApp.Load("home", additionalKey);

        ShellApp.AddShellButtons();
        ShowTipOfTheDay();
		  }

      logon.Cleanup();

      // Close Search Bar
      if (result == true)
      {
        UIHelper.ShellApp.SearchPanel.IsOpen = false;
        ShellApp.CloseBars();
      }

      return result == true;
    }

    /// <summary>
    /// Method designed to change the user to a specified userId, 
    /// and preserve the route passed to it by using AdditionalKey and returning it to the scope that initiated the change
    /// </summary>
    public bool ChangeSpecificUser(object changeSource, ClientBehavior.ChangeSpecificUserArgs args)
		{
			string comp = SessionCache.CurrentSession.CompanyID;
      string plant = SessionCache.CurrentSession.PlantID;

      string route = null;
      if (args.PreserveRoute && ShellApp?.CurrentShellApp is HomePageKineticApp h)
      {
        route = h.GetCurrentRoute();
      }

      bool result = ChangeUser(args.UserId, route);
      // The company is switched back only when a plant was known before the user change.
      if (args.SwitchCompany && !string.IsNullOrEmpty(plant))
      {
        ChangeSession(changeSource, SessionCache.CurrentSession.AppServer,
          !String.IsNullOrEmpty(comp) ? comp : SessionCache.CurrentSession.CompanyID , plant);
      }

      return result;
    }

    public void dropSessionFromCollection(Session session)
    {
      session.SessionChanged -= new Session.SessionChangedHandler(this.sessionChanged);
      SessionCollection.Current.Remove(session);

      session = null;
    }


    public void ChangeSolution()
    {
      string solutionId = BaseApp.SessionMgr.SessionCache.CurrentSession.SolutionID;
      string solutionDesc;

      using (SolutionLku solutionLookup = new SolutionLku(SessionCache.CurrentSession))
      {
        if (solutionLookup.Lookup(ref solutionId, out solutionDesc))
        {
          foreach (var user in userRow.GetUserCompRows())
          {
            if (user.Company.Equals(BaseApp.SessionMgr.SessionCache.CurrentSession.CompanyID, StringComparison.InvariantCultureIgnoreCase))
            {
              user.BeginEdit();
              user.SolutionID = solutionId;
              user.EndEdit();

              userBO.Update(userDS);

              BaseApp.SessionMgr.SessionCache.CurrentSession.SolutionID = solutionId;

              FireContextItemsChangedOnAppCommunicator(BaseApp.SessionMgr.SessionCache.CurrentSession,
                new ContextItem() { ItemChanged = ContextItemType.SolutionContext, NewValue = solutionId });
            }
          }
        }
      }
      this.ShellApp.SetStatusPanelText();
    }

    /// <summary>
    /// Open the dialog to change the current language context
    /// </summary>
    public void ChangeLanguage()
    {
      string langId;
      string prevLangId;
      bool result;
      string desc;

      using (LangNameLku lookup = new LangNameLku(BaseApp.SessionMgr.SessionCache.CurrentSession))
      {
        langId = BaseApp.SessionMgr.SessionCache.CurrentSession.LanguageID;
        prevLangId = langId;
        try
        {
          result = lookup.Lookup(ref langId, out desc);
        }
        catch (Exception ex)
        {
          Ice.Lib.ExceptionBox.Show(ex);
          return;
        }

        // Nothing happens when the lookup is cancelled or the same language is chosen again.
        if (result && prevLangId != langId)
        {
          ChangeLanguage(langId);
        }
      }
    }

    /// <summary>
    /// Change the language context
    /// </summary>
    /// <param name="languageID">The new language ID e.g. ENUS</param>
    public void ChangeLanguage(string languageID)
    {
      if(BaseApp.SessionMgr.SessionCache.CurrentSession.LanguageID == languageID) return;

      PrepareLanguage(languageID);

      FireContextItemsChangedOnAppCommunicator(BaseApp.SessionMgr.SessionCache.CurrentSession, 
        new ContextItem() { ItemChanged = ContextItemType.LanguageContext, NewValue = languageID });

      // DoEvents lets pending UI messages run before the classic home page is rebuilt in the new
      // language.
      if(!WebHomePageMode)
      {
        System.Windows.Forms.Application.DoEvents();
        ShellApp.Load("home", null, true);
      }
    }

    public void ChangeWorkstation()
    {
      using (WorkstationLku lookup = new WorkstationLku(SessionCache.CurrentSession))
      {
        string wsId = SessionCache.CurrentSession.WorkstationID;
        string wsDesc = "";
        bool result = false;
        try
        {
          result = lookup.Lookup(userID, ref wsId, out wsDesc, true);
        }
        catch (Exception ex)
        {
          Ice.Lib.ExceptionBox.Show(ex);
        }

        if (result)
        {
          ChangeWorkstation(wsId, wsDesc);
        }
      }
      this.ShellApp.SetStatusPanelText();
    }

    public void ChangeWorkstation(string newWorkstationID, string newWorkstationDescription)
    {
      if (SessionCache.CurrentSession.WorkstationID == newWorkstationID)
      {
        return;
      }

      // The change stops if the user keeps open forms or a session-closing handler cancels it.
      if (!confirmFormClose(SessionCache.CurrentSession, "WorkstationChanged"))
      {
        return;
      }

      WinFormsManager.CloseOpenWinForms();
      SessionCache.CurrentSession.WorkstationID = newWorkstationID;

      FireContextItemsChangedOnAppCommunicator(BaseApp.SessionMgr.SessionCache.CurrentSession,
        new ContextItem() { ItemChanged = ContextItemType.WorkstationContext, NewValue = newWorkstationID },
        new ContextItem() { ItemChanged = ContextItemType.WorkstationContext_Description, NewValue = newWorkstationDescription });
    }

    /// <summary>
    /// Change the employee context
    /// </summary>
    /// <param name="empId">The new employee ID e.g. mfgsys</param>
    public void SetEmployee(string empId)
    {
      if (SessionCache.CurrentSession.EmployeeID == empId)
      {
        return;
      }

      SessionCache.CurrentSession.EmployeeID = empId;

      FireContextItemsChangedOnAppCommunicator(BaseApp.SessionMgr.SessionCache.CurrentSession,
        new ContextItem() { ItemChanged = ContextItemType.EmployeeContext, NewValue = empId });
    }

    public void ShowPreferences()
    {
      Session session = SessionCache.CurrentSession;
      SessionData tempSessionData = new SessionData();
      foreach (UserFileDataSet.UserCompRow ucRow in userRow.GetUserCompRows())
      {
        tempSessionData.Company.AddCompanyRow(session.AppServer, ucRow.Company, ucRow.CompanyName, ucRow.CurPlant);
      }

      using (PreferencesForm preferences = new PreferencesForm())
      {
        preferences.Initialize(session, userRow, menuTabBO, SessionCache.CurrentSessionMenus, tempSessionData);

        preferences.InitializeStatusBarCheckBoxes(CreateStatusPanelItemVisibilityDeterminer());

        if (preferences.ShowDialog() == DialogResult.OK)
        {
          if (preferences.ClearHistory)
          {
            historyItems.Clear();
            HistoryItemsChanged?.Invoke(this, new HistoryChangeEventArgs { Action = HistoryAction.Clear });
          }
          ShellApp.SetStatusPanelText();
          PreferencesChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }

		internal StatusPanelItemVisibilityDeterminer CreateStatusPanelItemVisibilityDeterminer()
		{
      return new StatusPanelItemVisibilityDeterminer(BaseApp.SessionMgr.UserRow, BaseApp.SessionMgr.SessionCache.CurrentSession) { CanShowCompany = false, CanShowSite = false };
		}

    public void ShowTipOfTheDay()
    {
      if (userRow.DispTips && !SessionCache.CurrentSession.MobileConnect)
      {
        openTipsDialog();
      }
    }

    public void openTipsDialog()
    {
      using (TipDialog dialog = new TipDialog(BaseApp.SessionMgr.SessionCache.CurrentSession))
      {
        // The dialog is hidden while it initialises; the dialog itself is expected to show itself
        // when ready.
        dialog.Visible = false;   // hide it until its finished initializing
        dialog.ShowDialog();
        dialog.Visible = false;
      }
    }

    /// <summary>
    /// Answers the question "Can the Flat UI be launched?".
    /// </summary>
    public bool CanLaunchClassicMenu()
    {
      bool isClassicUIEnabled = Settings.Default.LaunchClassicMenu;

      bool isClassicUISupported =
        !AutoLogOnInformation.IsSingleSignOn &&                                  // Can't login to the flat ui via SSO
        AutoLogOnInformation.SessionTokenType == SessionTokenType.NoToken;       // Can't launch flat ui in hidden-login mode

      return isClassicUIEnabled && isClassicUISupported;
    }

    public void LaunchThemeMaintenance()
    {
      MenuDataSet.MenuRow themeMaintenanceMenu = MenuDSUtility.FindMenuID(SessionCache.CurrentSessionMenus, "SUMN1130");
      if (themeMaintenanceMenu is not null)
      {
        Startup.LaunchUIApp(themeMaintenanceMenu, SessionCache.CurrentSession);
      }
      else
      {
        LormevexMessageBox.ShowLocale("ThemeMenuNotFound", "SUMN1130");
      }
    }

    public void OnSessionValuesChanged()
    {
      SessionValuesChanged?.Invoke(this, EventArgs.Empty);
    }

    public void OnNewDiscoveryViewId(string newViewId, string tileGuid)
    {
      NewDiscoveryViewIdAvailable?.Invoke(this, new NewDiscoveryViewEventArgs(newViewId, tileGuid));
    }

    // ********************************************
    // ****                                    ****
    // ****   I N T E R N A L   M E T H O  D S ****
    // ****                                    ****
    // ********************************************

    #region Internal Methods

    /// <summary>
    /// Change the current session.
    /// </summary>
    /// <param name="changeSource">The object initiating the change.</param>
    /// <param name="appServerUrl">ApplicationServer URL</param>
    /// <param name="companyID">Company ID</param>
    /// <param name="plantID">Plant ID</param>
    /// <returns>True when the session was changed, false otherwise.</returns>
    internal bool ChangeSession(object changeSource, string appServerUrl, string companyID, string plantID)
    {
      bool returnValue = false;

      // If the session is already current no need to go any further.
      if (IsMatchingSession(SessionCache.CurrentSession, appServerUrl, companyID, plantID, true, out var matchResult))
      {
        return true;
      }

      // Pull existing or get a new session.
      Session session = GetCachedSession(appServerUrl, companyID, plantID, true);

      if (session == null)
        return returnValue;

      // Session changed!
      returnValue = true;

      /* Set a new session as a current, so all the next in ChangeSession code will use it. */

      // Carry some values into new session.
      session["Customizing"] = SessionCache.CurrentSession["Customizing"];

      // The new session must be current before SetupNewSession, because its steps read
      // SessionCache.CurrentSession.
      SessionCache.CurrentSession = session;
      SetupNewSession(changeSource, companyID);

      SessionCache.CurrentSession.OnSessionChanged(Session.SessionChangedItem.SessionChange);

      string plantName = MenuDataManager.GetPlantName(plantID, companyID);
      if (WebHomePageMode)
      {
        WebHomePageToggler.SetWebHomePageFeatureFlag(SessionCache.CurrentSession);
        string companyName = MenuDataManager.GetCompanyName(companyID);
        ((IWebHomePage)WebHomePageToggler.HomePageWebInstance).ChangeCompanyOnHomePage(companyID, companyName, plantID, plantName);
      }

      // Only the context items that actually changed are sent: server, company, or plant with its
      // name.
      SendSessionChangeToAppcommunicator(appServerUrl, companyID, plantID, matchResult, plantName);
      return returnValue;
    }

    private void SendSessionChangeToAppcommunicator(string appServerUrl, string companyID, string plantID, 
      SessionMatchResult matchResult, string plantName)
    {
      var items = new List<ContextItem>();

      if (matchResult.HasFlag(SessionMatchResult.AppserverChanged))
      {
        items.Add(new ContextItem { ItemChanged = ContextItemType.AppServerContext, NewValue = appServerUrl });
      }

      if (matchResult.HasFlag(SessionMatchResult.CompanyChanged))
      {
        items.Add(new ContextItem { ItemChanged = ContextItemType.CompanyContext, NewValue = companyID });
      }

      if (matchResult.HasFlag(SessionMatchResult.PlantChanged))
      {
        items.Add(new ContextItem { ItemChanged = ContextItemType.PlantContext, NewValue = plantID });
        items.Add(new ContextItem { ItemChanged = ContextItemType.PlantContext_Description, NewValue = plantName });
      }

      if (items.Any())
      {
        FireContextItemsChangedOnAppCommunicator(SessionCache.CurrentSession, items.ToArray());
      }
    }

    internal void SetupNewSession(object changeSource, string companyID)
    {
      // Menu data is cleared so the menus for the new company are loaded, not those of the
      // previous one.
      MenuDataManager.MenuData = null;
      MenuDataManager.ResetFavFolderLists();
      MenuDataManager.SetCurrentCompany(companyID);
      CurrentSessionChanged?.Invoke(changeSource, EventArgs.Empty);
      ReloadColorPalette(companyID);

      /* Session has changed, reload HomePage (only if running a classic HomePage). */
      if (!BaseApp.SessionMgr.WebHomePageMode) 
      {
        ShellApp.HomePage.Rebuild();
      }

      ContextMenuProvider.InitializeContextMenu(SessionCache.CurrentSession);
      Startup.UpdateProcessCallFile(SessionCache.CurrentSession);
    }

    internal void LoadShellUserSettings()
		{
			UserOptionsDataSet userOptions = LayoutManager.UserOptionsManager.LoadUserOptions(this.SessionCache.CurrentSession);
      LoadSettingsFromDefaultProperties();

			// Make sure we have values to work with.
			if (_tileDepth == null) _tileDepth = 3;
			// Fallbacks used when no saved value exists.
			if (string.IsNullOrEmpty(_lastView)) _lastView = "ZoomView";
			if (string.IsNullOrEmpty(_contentsView)) _contentsView = "IconView";
			if(_searchProviders==null) _searchProviders = "www.google.com";

      //Load the saved themes
      if(userOptions != null)
      {
        LoadCompanySpecificColorPalettes(userOptions);
      }

			ReloadColorPalette(SessionCache.CurrentSession.CompanyID);
		}

    internal void SetPropertiesFromCommandLineParameters()
    {
      SubAppId = CommandArguments.Current.SubAppId;
      LayoutId = CommandArguments.Current.LayoutId;
      AppMode = CommandArguments.Current.AppMode;
    }
    #endregion

    // ********************************************
    // ****                                    ****
    // ****   P R I V A T E   M E T H O  D S   ****
    // ****                                    ****
    // ********************************************

    #region Private Methods

    private void LoadSettingsFromDefaultProperties()
    {
      // Setup the initial search providers. We can set the URL in the config file, since it is static.
      this._lastMenuVisited = Properties.Settings.Default.LastMenuFolderOpened;
      if(this._lastMenuVisited == String.Empty) this._lastMenuVisited = null;
      this.ShowLoadingFormAnimation = Properties.Settings.Default.ShowLoadingFormAnnimation;
      this.ShowMenuAnimation = Properties.Settings.Default.ShowMenuAnimation;
      this._tileDepth = Properties.Settings.Default.HomePageTileDepth;
      this._lastView = Properties.Settings.Default.LastViewDisplayed;
      this._contentsView = Properties.Settings.Default.ContentsView;
      this._searchProviders = Properties.Settings.Default.SearchProviders;
      MenuPositioner.LoadShellUserSettings(Settings.Default);
  }

    private void loadCompanySettings(string companyID)
    {
      SessionCache.CurrentSession.CompanyID = companyID;
      CurrentCompanyContext = new CompanyContextData(SessionCache.CurrentSession);
      this.loadProductSettings();
      MenuDataManager.SetCurrentCompany( SessionCache.CurrentSession.CompanyID );
    }

    private void loadUserSettings(string userID, bool changeUserEvent)
    {
      if (!menuLauncher.RestartingMenu)
      {
        // Load the User row.
        try
        {
          userDS = userBO.GetByID(userID);
        }
        catch (Exception ex)
        {
          ExceptionBox.Show(ex);
          return;
        }
      }

      // if userId wasn't found it could be a new feature that collects users table 
      // and we found one user that does not exist in userfile table yet, so don't continue
      // knowing that there is no UserFileRow
      if (userDS.UserFile.Rows.Count == 0) { return; }
      userRow = userDS.UserFile[0];
        
      // On a user change, Settings is reset first. If the new user's language differs from the
      // session's, PrepareLanguage reloads everything via a recursive call with changeUserEvent
      // false, so this pass stops there to avoid loading twice.
      if(changeUserEvent)
      {
        Settings.ResetDefault();

        if (SessionCache.CurrentSession == null || !SessionCache.CurrentSession.LanguageID.Equals(userRow.LangNameID, StringComparison.CurrentCultureIgnoreCase))
        {
          PrepareLanguage(userRow.LangNameID);
          return;
        }
      }

      // Order matters: company settings rebuild the company list and menu data before
      // SessionInitialized fires, and history lookups need MenuDataManager.MenuData for the new
      // company.
      this.loadCompanySettings(userRow.CurComp);

      SessionInitialized?.Invoke(this, EventArgs.Empty);
      this.loadHistory();
      this.LastMenuVisited = userRow.CurMenuID;

      // Runs last because it reloads colour themes for SessionCache.CurrentSession.CompanyID,
      // which loadCompanySettings has just set.
      LoadShellUserSettings();
    }

    private void PrepareLanguage(string langNameID)
    {
      // RestartingMenu stays true for the whole reload so loadUserSettings, loadUserCompanies,
      // loadShortcuts and CurrentSessionMenuTabs reuse cached data instead of calling the server;
      // finally clears it even when a step throws.
      menuLauncher.RestartingMenu = true;
      try
      {
        if(!WebHomePageMode) 
          ShellApp.CloseAllForms();

        Common.CloseAllForms();
      
        // The language is applied to every session before the reload so menus and context menus
        // are rebuilt in the new language.
        this.resetSessionLanguage(langNameID);
        
        ContextMenuProvider.InitializeContextMenu(SessionCache.CurrentSession);
      
        this.loadUserSettings(this.userID, false);
      
        this.ShellApp.UpdateToolTips();
      }
      finally
      {
        menuLauncher.RestartingMenu = false;
      }     
    }

      

    private void loadProductSettings()
    {
      //Set the title (custom title set per customer). This was done in formfactory for flat menu
      this.SetMenuUITitle();

      this.loadUserCompanies();
      this.loadShortcuts(userID);
    }

    private void SetMenuUITitle()
    {
      var mainFormTitle = LormevexConfigs.LormevexProductSettings.GetOption("Strings", "LormevexMainMenuTitle", string.Empty);
      WinFormsManager.MainForm.Text = MenuForm.GetMenuUITitle(SessionCache.CurrentSession.ProductName, mainFormTitle, SessionCache.CurrentSession.MobileConnect);
    }

    private void loadUserCompanies()
    {
      this._menuDataManager = null;
      sessionData.Clear();
      foreach (UserFileDataSet.UserCompRow row in userRow.GetUserCompRows())
      {
        sessionData.Company.AddCompanyRow(SessionCache.CurrentSession.AppServer, row.Company, row.CompanyName, row.CurPlant);
        loadPlants(sessionData, SessionCache.CurrentSession.AppServer, row.Company);
      }

      // External companies are read from the server only on a full load; a restart reuses the list
      // already fetched.
      if (!menuLauncher.RestartingMenu)
      {
        var boreader = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<BOReaderImpl>(SessionCache.CurrentSession, ImplBase<BOReaderSvcContract>.UriPath);
        menuLauncher.ExternalCompanies = boreader.GetList("Ice:BO:ExtCompany",
          "Company = Company and ExtSystemID = 'MENU'", "Company,ExtCompanyID,AppServerURL,ExtCompanyName");
      }
 
      var externalCompaniesDataSet = menuLauncher.ExternalCompanies;
      if (externalCompaniesDataSet!=null && externalCompaniesDataSet.Tables.Count>0)
      {
        foreach (var extRow in externalCompaniesDataSet.Tables[0].Rows.OfType<DataRow>())
        {
          // An external company is listed only when this user has a matching company link row.
          var ucrRow = this.userDS.UserCompExt.FindByUserIDCompanyExtCompID(this.userID, (string) extRow["Company"], (string) extRow["ExtCompanyID"]);
          if (ucrRow != null)
          {
            sessionData.Company.AddCompanyRow((string) extRow["AppServerURL"], ucrRow.ExtCompID, (string) extRow["ExtCompanyName"], ucrRow.CurPlant);
          }
        }
      }
    }

    private SessionData.PlantRow[] loadPlants(SessionData sessionData, string appServerUrl, string companyID)
    {
      SessionData.CompanyRow companyRow = sessionData.Company.FindByAppServerURLCompanyID(appServerUrl, companyID);

      // Plants are fetched only the first time; rows already present are reused.
      if (companyRow.GetPlantRows().Length == 0)
      {
        var boreader = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<BOReaderImpl>(GetSession(appServerUrl, out _), ImplBase<BOReaderSvcContract>.UriPath);
        // Single quotes in the company ID are doubled so the filter literal stays intact.
        DataSet dsPlant = boreader.GetList("Ice:BO:Plant", "Company = '" + companyID?.Replace("'", "''") + "'", "Plant,Name");

        foreach (DataRow row in dsPlant.Tables[0].Rows)
        {
          sessionData.Plant.AddPlantRow( appServerUrl, companyID, (string)row["Plant"], (string)row["Name"] );
        }
      }

      return companyRow.GetPlantRows();
    }

    private void loadShortcuts(string userID)
    {
      if (!menuLauncher.RestartingMenu)
      {
        // This method puts the favorites in the correct groups and chains them
        // It also initializes the sys group and mnuSpecial
        LayoutManager.FavoritesManager.GetFavoriteDS();

      }
    }

    private void loadHistory()
    {
      historyItems.Clear();

      string retrievedText = retrieveHistory();
			if (string.IsNullOrEmpty(retrievedText)) return;			

			// The stored history starts with a "\n", which is removed before splitting so no empty
			// first item appears.
			retrievedText = retrievedText.Substring(1); // Trim off the first "\n".

			string[] historyItemText = retrievedText.Split('\n');

			// Duplicate IDs are skipped. Menus that no longer exist are dropped, and at most 20
			// are kept, the same cap AddHistoryItem uses.
			foreach (string menuID in historyItemText.Distinct())
			{
				MenuDataSet.MenuRow menu = MenuDSUtility.FindMenuID(MenuDataManager.MenuData, menuID);
			
        if (menu != null && historyItems.Count < 20)
        {
					historyItems.Add(menu.MenuID, menu.MenuDesc);
        }
      }

      HistoryItemsChanged?.Invoke(this, new HistoryChangeEventArgs { Action = HistoryAction.Reload });
    }

    public string retrieveHistory()
    {
      return FormFunctions.GetDechunkedStringByIDWithCompany(
        SessionCache.CurrentSession,
        string.Empty,
        SessionCache.CurrentSession.ProductCode,
        "MainMenuHistory",
        userID,
        string.Empty,
        string.Empty);
    }

    private void saveHistory()
    {
      MenuForm.SaveHistory(historyItems.Keys, SessionCache.CurrentSession, userID);
    }

    private void sessionChanged(Session sender, Session.SessionChangedItem e)
    {
    }

    private void fixMenuTabData()
    {
      foreach (MenuTabDataSet.MenuTabRow mtRow in menuTabDS.MenuTab)
      {
        if (mtRow.Type == 1 /* Internal */)
        {
          MenuDataSet.MenuRow menuRow =
            MenuDSUtility.FindMenuID(MenuDataManager.MenuData, mtRow.Content);

          // For internal tabs, menu arguments of the form "-d X" are rewritten to hold X alone;
          // the change is saved only if a row actually changed.
          if (menuRow != null && menuRow.Arguments.StartsWith("-d "))
          {
            mtRow.Content = menuRow.Arguments.Substring(3);
          }
        }
      }

      if (menuTabDS.HasChanges())
        menuTabBO.Update(menuTabDS);
    }

    private void addSessionToCollection(Session session)
    {
      // InitialSession has skipped Classic login, thus doesn't have a language
      // set. Copy it from Kinetic's login. KineticLogin always waits for classic
      // to connect, then updates InitialSession before creating new sessions.
      session.LanguageID = SessionCache.InitialSession.LanguageID;

      SessionCollection.Current.Add(session);

      session["PERF"] = menuLauncher.PerformanceMode;
      session["SHELL"] = true;
      session["Customizing"] = false;

      Startup.ReStart(session);
    }

    internal static bool IsMatchingSession(ISession session, string appServerUrl, string companyID,
      string plantID, bool ignorePlantIfNotSpecified, out SessionMatchResult matchResult)
    {
      matchResult = SessionMatchResult.None;
      var appserverMatch = string.Equals(session.AppServer.TrimEnd('/'), appServerUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
      if (!appserverMatch)
      {
        matchResult = SessionMatchResult.AppserverChanged;
      }

      var companyMatch = string.Equals(session.CompanyID, companyID, StringComparison.OrdinalIgnoreCase);
      if (!companyMatch)
      {
        matchResult |= SessionMatchResult.CompanyChanged;
      }

      var plantMatch = true;
      // Plants are compared only when server and company match, since a different company's plant
      // is not comparable.
      if (appserverMatch && companyMatch)
      {
        if (!string.IsNullOrEmpty(plantID))
        {
          plantMatch = string.Equals(session.PlantID, plantID, StringComparison.OrdinalIgnoreCase);
        }
        else if (!ignorePlantIfNotSpecified)
        {
          plantMatch = false;
        }
      }
      if (!plantMatch)
      {
        matchResult |= SessionMatchResult.PlantChanged;
      }

      return appserverMatch && companyMatch && plantMatch;
    }

    private Session reuseSession(Session existingSession, string companyID, string plantID)
    {
      Session newSession = null;
      // if there are any open windows not registered with the broadcast service, they must be
      // auto-closed since there can only be one session pointed at the current appserver...
      // ( this fixes problem with open arbitrary forms such as rule editor)
      if (confirmFormClose(existingSession, "SingleSessionRestriction"))
      {
        // Forms of the reused session are closed before its company and plant are switched
        // underneath them.
        Common.CloseAllForms(existingSession, false);

        try
        {
          newSession = existingSession;
          newSession.CompanyID = companyID;
          newSession.PlantID = plantID;
          newSession.MenuData = null;

          CurrentCompanyContext = new CompanyContextData(newSession);
          return newSession;

        }
        catch (Exception sessionException)
        {
          LormevexMessageBox.Show(sessionException.Message);
          return newSession;
        }
      }
      return newSession;
    }

    private bool confirmFormClose(Session session, string captionID)
    {
      var stackableForms = BroadcastClient.FormStacker.GetCachedForms(session);
      if (stackableForms.Length > 0)
      {
        // A single open system monitor form does not require the user's confirmation.
        if (!((stackableForms.Length == 1) && (stackableForms[0].WhoAmI == "Ice.UI.SysMonitorEntry")))
        {
          var message = Ice.Lib.LormevexMessageBox.ShowLocale("AlertClosingForms", captionID, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
          if (message != DialogResult.Yes)
          {
            return false;
          }
        }
      }

      // OnSessionClosing returning true cancels the close.
      if (session.OnSessionClosing())
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Gets a session for the given app server URL. If an existing session
    /// is found in the collection, then that is returned automatically, otherwise
    /// a new session is created and returned.
    /// </summary>
    /// <param name="appServerUrl">The app server URL</param>
    /// <param name="createdNewSession">Output. Whether a new session was created.</param>
    private Session GetSession(string appServerUrl, out bool createdNewSession)
    {
      // First try to find existing session for given Appserver.
      Session existingSession = SessionCollection.Current.GetSessionForAppServer(appServerUrl);
      if (existingSession != null)
      {
        createdNewSession = false;
        return existingSession;
      }

      // The license type is chosen before the login window opens. The window uses the user of the
      // first session in the collection, so that collection must not be empty.
      LicenseType licenseType = SessionCollection.Current.DetermineLicenseTypeToUse();
      createdNewSession = true;
      // No session found, login for new Session (Customization mode will be false by default)
      return _shellApp.CurrentShellApp.Blur(() =>
      {
        LoginWindow l = new LoginWindow(appServerUrl, licenseType, SessionCollection.Current[0].UserID, true);
        bool? result = l.ShowDialog();

        Session newSession = null;
        if (result == true)
        {
          newSession = l.NewSession;
          // The new session takes the language of the first session so all sessions show the same
          // language.
          newSession.LanguageID = SessionCollection.Current[0].LanguageID;
        }

        return newSession;
      });
    }

    private bool? ShowLoginDialog(LoginWindow logon)
    {
      // The logon window allowed to proceed without displaying dialog. This happens when "Hidden Login" feature works - two-factor authentication 
      // is disabled, and refresh token is saved in the user's settings, so no user interaction is required.
      return _shellApp.CurrentShellApp.Blur(() => 
        logon.Show(AutoLogOnInformation.SessionTokenType != SessionTokenType.NoToken));
    }

    private void resetSessionLanguage(string languageID)
    {
      MenuDataManager.MenuData = null;

      foreach (Session session in SessionCollection.Current)
      {
        session.LanguageID = languageID;
      }

      //Change Language wont performed again because of set translation false - reset it.
      Translation.ChangeLanguage(SessionCache.InitialSession, languageID);

      MenuCache menuCache = SessionCache.MenuCache;
      menuCache.LicenseType = SessionCache.InitialSession.License;
      menuCache.TranslateMenus = !Translation.IsInvariantLanguage();

      ShellApp.ResetStatusPanelText();
    }

    private void InitializeSession(Session session)
    {
      if (session is null) return;

      multiPlant = session.ModuleLicensed(Ice.License.LicensableModules.MultiSitePublish);

      CurrentCompanyContext = new CompanyContextData(session);
      _currentTenant = session.TenantID;
			isolatedCompany = session.ModuleLicensed(Ice.License.LicensableModules.MultiTenant);
			globalSecurityManager = session.GlobalSecurityManager;
		}
    private void InitializeInitialSession(Session initialSession)
    {
      FormFunctions.SessionCache = SessionCache;

      // if you remove this line, the EHP will crash with a "Session is not connected to a server" error box.
      addSessionToCollection(initialSession);
      initialSession.SessionChanged += new Session.SessionChangedHandler(sessionChanged);

      userBO = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<UserFileImpl>(initialSession, ImplBase<UserFileSvcContract>.UriPath);
      menuTabBO = Ice.Lib.Framework.WCFServiceSupport.CreateImpl<MenuTabImpl>(initialSession, ImplBase<MenuTabSvcContract>.UriPath);
      userID = initialSession.UserID;

      menuLauncher.setInitialSession(initialSession);

			// In web mode the login is checked first, and a failure turns web mode off before
			// settings are loaded.
			if (WebHomePageMode)
			{
        // Need to make sure the OAuth and Token Service are operational before loading the home page
        VerifyHomePageLogin();

        WebHomePageToggler.SetWebHomePageFeatureFlag(initialSession);
			}

      loadUserSettings(userID, false);
    }

    private void VerifyHomePageLogin()
    {
      try
      {
        HomePageTokenInfo = BaseApp.SessionMgr.GetNewLoginToken();
      }
      catch (Exception ex)
      {
        Ice.Lib.LormevexMessageBox.Show(Strings.EHP_LoginErr_Basic(ex.Message));
        this.WebHomePageMode = false;
        return;
      }

      // Only absolute http or https URLs are accepted; anything else turns web home page mode off.
      if (!string.IsNullOrWhiteSpace(this.HomePageUrl) && Uri.TryCreate(this.HomePageUrl, UriKind.Absolute, out var url))
      {
        if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps)
        {
          string error;

          if (!(SkipHomeUrlValidation || ValidateHomePageUrl(this.HomePageUrl, out error)))
          {
            Ice.Lib.LormevexMessageBox.Show(Strings.EHP_LoginErr_CheckUrl(error));
            this.WebHomePageMode = false;
          }

          //Add a small delay here to avoid the loading when the web home page is disabled due to a failed login
          //this is because the add-in that loads the kinetic app runs in a separate thread, and so, it may get
          //into the state of trying to load the user interface when classic menu is in the middle of aborting
          //the application
          Thread.Sleep(300);

          return;
        }
      }

      Ice.Lib.LormevexMessageBox.Show(Strings.EHP_LoginErr_InvalidUrl);
      this.WebHomePageMode = false;
    }

    /// <summary>
    /// Simply checks that the specified URL responds as URLs should.
    /// </summary>
    /// <param name="url"><see cref="System.String"></see> containing the URL to check. </param>
    /// <param name="err">Error message related to URL availability. </param>
    /// <returns></returns>
    internal static bool ValidateHomePageUrl(string url, out string err)
    {
      err = null;
      try
      {
        // These ServicePointManager settings are process-wide and affect every later web request
        // the process makes, not only this check.
        System.Net.ServicePointManager.Expect100Continue = true;
        System.Net.ServicePointManager.DefaultConnectionLimit = 9999;
        System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

        WebRequest request = WebRequest.Create(url);
        HttpWebRequest someRequest = request as HttpWebRequest;
        // A HEAD request checks that the URL answers without downloading the page; only
        // WebException is caught, so any other failure reaches the caller.
        someRequest.Method = "HEAD";

        HttpWebResponse webResponse = (HttpWebResponse)someRequest.GetResponse();
        webResponse.Close();
      }
      catch (WebException ex)
      {
        err = ex.Message;
        return false;
      }

      return true;
    }
    #endregion

    private void FireContextItemsChangedOnAppCommunicator(Ice.Core.Session session, params ContextItem[] itemsChanged)
    {
      var args = new ContextItemsChanged { items = itemsChanged };
      
      AppCommunicator.OnContextItemsChanged(session, args);
    }

    #region Launcher Implementation
    object ILaunch.Session => SessionCache.CurrentSession;
		/// <summary>
		/// Identifies this launcher by the name of the assembly that defines the runtime type.
		/// </summary>
		string ILaunch.WhoAmI => System.Reflection.Assembly.GetAssembly(GetType()).GetName().Name;

    /// <summary>Indicates what types of things have changed between the current and previous sessions.</summary>
    [Flags]
		internal enum SessionMatchResult
		{
			None = 0,
			AppserverChanged = 1 << 0,
			CompanyChanged = 1 << 1,
			PlantChanged = 1 << 2
		}
    #endregion

    /// <summary>
    /// Auto logon support object
    /// </summary>
    public AutoLogOnInformation AutoLogOnInformation { get; } = new AutoLogOnInformation();
  }
}
