/*
 * Runs a WPF logon popup that collects a user ID and password, obtains a server Session, and
 * reports the outcome through DialogResult and the LogonStarted and LogonEnded events. Callers
 * open it with a ShowLoginDialog overload, which resets state and reruns initialization. The OK
 * button then runs StartLogon, DoWorkLogon and StopLogon in turn on the UI thread. LogOnUser
 * drives the same logOn path without input when stored credentials or a session token exist. The
 * home-page and classic-menu checkboxes are seeded from launch arguments and saved settings, and
 * persisted after a successful logon.
 */
using Brironix.ServiceModel.Channels;
using Ice.Common;
using Ice.Core;
using Ice.Lib;
using Ice.Lib.Framework;
using static Ice.Lib.Startup;
using IceShell;
using IceShell.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace IceShell.Apps;

public partial class LogonDialog : UserControl, INotifyPropertyChanged, IDisposable {
  /// <summary>
  /// Parsed case-insensitively from the LoginDefault setting in getLoginDefault; List has no case
  /// there, so it yields an empty user ID.
  /// </summary>
  public enum LoginDefaultMode {
    Last,
    List,
    Windows,
    None
  }

  /// <summary>
  /// Failed credential attempts allowed in DoWorkLogon before DialogResult becomes false; tryCount
  /// is zeroed by reset.
  /// </summary>
  private const int MAX_TRIES = 3;

  private const string LOGIN_MODE = "LoginDefault";

  private const string LAST_LOGIN = "LastLoginID";

  private const string LAUNCH_TYPE = "LaunchType";
  private const string LAUNCH_TYPE_KINETIC = "KineticHome";
  private int tryCount;

  /// <summary>
  /// Either created by logOn or supplied through the Session overload of ShowLoginDialog; when it
  /// is non-null, logOn re-authenticates it with SetUser instead of creating a new one.
  /// </summary>
  private Session newSession;

  private string appServerUri;
  private Session.LicenseType licenseType;

  /// <summary>
  /// User ID passed to ShowLoginDialog; when non-empty, getLoginDefault returns it instead of the
  /// saved default.
  /// </summary>
  private string origUserID;

  private Storyboard _sbProgress;

  /// <summary>
  /// Null means not yet computed; the AutoLogin getter derives it lazily, and reset clears it so it
  /// is recomputed.
  /// </summary>
  private bool? _autoLogin = null;

  private LoginDefaultMode mode;

  /// <summary>
  /// Static, so the splash form is shown at most once per process across every LogonDialog
  /// instance.
  /// </summary>
  private static bool splashWasShown = false;

  /// <summary>
  /// Read by IsInChangeUser and initialization; this class never assigns it.
  /// </summary>
  public static bool HasSession;

  /// <summary>
  /// Holds the server's version mismatch so it can be read after the dialog closes; DoWorkLogon
  /// clears it before each attempt.
  /// </summary>
  internal static VersionMismatchException VersionMismatchException;

  /// <summary>
  /// In the designer only the XAML is loaded; at runtime the starting license type comes from the
  /// menu launcher and a caps-lock manager is attached.
  /// </summary>
  public LogonDialog() {
    reset();
    if (DesignerModeHelper.IsInDesignMode) {
      initialization(default(Session.LicenseType));
      return;
    }
    initialization(BaseApp.SessionMgr.MenuLauncher.InitialLicenseType);
    new LogonDialogCapsLockManager(this);
  }

  /// <summary>
  /// True when credentials were retrieved or a session token type is set; when true, StartLogon and
  /// StopLogon leave the inputs and progress animation untouched, and ShowLoginDialog does not move
  /// focus.
  /// </summary>
  public bool AutoLogin {
    get {
      if (!_autoLogin.HasValue) {
        _autoLogin = BaseApp.SessionMgr.AutoLogOnInformation.CredentialsRetrieved || (BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType != Ice.Core.SessionTokenType.None);
      }
      return _autoLogin.Value;
    }
    set {
      _autoLogin = value;
      OnPropertyChanged("AutoLogin");
    }
  }

  public bool IsInChangeUser => HasSession;
  /// <summary>
  /// Hidden for HspLaunch, for forced web mode with the web home page available, for single
  /// sign-on, or during a change-user; otherwise hidden only when web home page mode is off.
  /// </summary>
  public bool HideTryActiveHomePage {
    get {
      // always hide if launching from SSO
      if( (Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.HspLaunch || 
          (Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.ForcedWebMode && ActiveHomePageIsAvailable)) ||
          BaseApp.SessionMgr.AutoLogOnInformation.IsSingleSignOn || IsInChangeUser) {
        return true;
      }
      return !BaseApp.SessionMgr.WebHomePageMode;
    }
  }
  /// <summary>
  /// Uses the same launch and SSO rules as HideTryActiveHomePage, but otherwise hides only during a
  /// change-user, whatever the web home page mode.
  /// </summary>
  public bool HideClassicMode {
    get {
      // always hide if launching from SSO
      if ((Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.HspLaunch ||
          (Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.ForcedWebMode && ActiveHomePageIsAvailable)) ||
          BaseApp.SessionMgr.AutoLogOnInformation.IsSingleSignOn) {
        return true;
      }
      return IsInChangeUser;
    }
  }
  private bool ActiveHomePageIsAvailable => BaseApp.SessionMgr.WebHomePageMode;

  /// <summary>
  /// Null while undecided, true after a successful logon, false after cancel or failure;
  /// OnLogonEnded saves home-page settings only when it is true.
  /// </summary>
  public bool? DialogResult { get; set; }

  public Session NewSession {
    get {
      return newSession;
    }
  }
  public string Password {
    get {
      return txtPassword.Password;
    }
  }

  public string UserId {
    get {
      return txtUserID.Text;
    }
  }

  public event EventHandler LogonStarted;

  public event EventHandler LogonEnded;

  public event PropertyChangedEventHandler PropertyChanged;

  public void Dispose() {
  }

  /// <summary>
  /// Clears per-attempt state; the ShowLoginDialog overloads call it before setting their own
  /// values so nothing from an earlier attempt carries over. licenseType is not cleared.
  /// </summary>
  private void reset() {
    tryCount = 0;
    newSession = null;
    appServerUri = null;
    origUserID = string.Empty;

    DialogResult = null;

    _sbProgress = null;
    _autoLogin = null;
  }

  private void initialization(Session.LicenseType licenseType) {
    if (DesignerModeHelper.IsInDesignMode) {
      InitializeComponent();
      return;
    }

    // The culture is chosen only for a first logon, not when re-authenticating a session or
    // changing user.
    if (newSession == null && !HasSession) {
      setDefaultCulture();
    }
    InitializeComponent();

    // Binding to itself lets the XAML read the text and visibility properties defined on this
    // class.
    DataContext = this;

    if (Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.HspLaunch || BaseApp.SessionMgr.AutoLogOnInformation.IsSingleSignOn) {
      chkClassic.Visibility = Visibility.Hidden;
    }

    _sbProgress = FindResource("ShowProgress") as Storyboard;
    // Runs after the ShowLoginDialog overloads set origUserID, so a passed user ID takes
    // precedence over the saved default.
    txtUserID.Text = getLoginDefault();
    this.licenseType = licenseType;

    initCheckboxes();
  }

  /// <summary>
  /// Chooses the UI culture from LogonCultureName when set, else by matching the CultureCode
  /// setting against each culture's three-letter Windows language name; default or unmatched values
  /// keep the invariant culture.
  /// </summary>
  private static void setDefaultCulture() {
    var culture = System.Globalization.CultureInfo.InvariantCulture;
    // Default Culture.
    string defaultCultureName = AppSettingsHandler.GetValue(AppSettingsSections.Application,
      "LogonCultureName", "");

    // If we have a Culture defined take it.
    if (!string.IsNullOrEmpty(defaultCultureName)) {
      // "en" and "en-US" in any letter case count as the default and keep the invariant culture.
      if (string.Compare(defaultCultureName, "en", true) != 0 && string.Compare(defaultCultureName, "en-US", true) != 0) {
        try {
          // An unknown name throws, and the exception is swallowed, so the invariant culture
          // stays.
          culture = System.Globalization.CultureInfo.GetCultureInfo(defaultCultureName);
        } catch {
          //Exception is thrown if requested culture is not defined.. we will assume the default  
        }
      }
    } else {
      // Get the language code settings object.
      string languageCode = AppSettingsHandler.GetValue("CultureCode", "enu");
      // Lowercased so a stored value in any case matches the lowercased culture names compared
      // below.
      languageCode = languageCode.ToLower();

      if (!string.IsNullOrEmpty(languageCode) && languageCode != "enu") {
        // Linear scan where the first matching culture wins; no match keeps the invariant culture.
        foreach (var item in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures)) {
          if (item.ThreeLetterWindowsLanguageName.ToLower() == languageCode) {
            culture = item;
            break;
          }
        }
      }
    }

    // Only the thread's UI culture changes; CurrentCulture is left as it was.
    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
  }

  private void setUserIDFocus() {
    txtUserID.SelectAll();
    txtUserID.Focus();
  }

  private void OnPropertyChanged(string propertyName) {
    if (PropertyChanged != null) {
      PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  protected virtual void OnLogonEnded(object sender, EventArgs e)
  {
    // Settings are saved only on success, so a cancel or a failed logon leaves the stored
    // home-page preference as it was.
    if (DialogResult != null && DialogResult.Value == true) {
      SaveActiveHomePageSetting();
    }
    if (LogonEnded != null) {
      LogonEnded(sender, e);
    }
  }

  protected virtual void OnLogonStarted(object sender, EventArgs e) {
    if (LogonStarted != null) {
      LogonStarted(sender, e);
    }
  }

  private void btnOK_ButtonClick(object sender, InputEventArgs e) {
    // StartLogon collapses the OK button during an interactive logon, so a repeated click or key
    // press while it runs is ignored.
    if (btnOK.Visibility == Visibility.Collapsed) {
      return;
    }
    StartLogon();
    DoWorkLogon();
  }

  private void DoWorkLogon() {
    try {
      string userID = txtUserID.Text.Trim();
      string pswd = txtPassword.Password.Trim();

      // Cleared first so a mismatch from a previous attempt is not reported for this one.
      LogonDialog.VersionMismatchException = null;
      logOn(userID, pswd, true);
      // Reached only when logOn did not throw, so the last user ID is saved only after success.
      setLastUserID(userID);
      DialogResult = true;
    } catch (ConversionsPendingExceptionSM) {
      DialogResult = false;
      LogOn.RedirectToLoginStatus(appServerUri);
    } catch (ConversionsPendingException) {
      DialogResult = false;
      LogOn.ShowPendingConversionsError();
      LogOn.RedirectToLoginStatus(appServerUri);
    } catch (DBMismatchException) {
      DialogResult = false;
      LogOn.RedirectToLoginStatus(appServerUri);
    }
    catch (DBMismatchException2) {
      DialogResult = false;
      LogOn.RedirectToLoginStatus(appServerUri);
    } catch (UnauthorizedAccessException ex) {
      // Wrong credentials: the third failure makes tryCount reach 3 and the dialog fails. Before
      // that the fields are re-enabled, the password is cleared and DialogResult goes back to null
      // so the user can retry.
      tryCount++;
      ExceptionBox.ShowLocale(ex, "InvalidLogOn");
      if (tryCount >= MAX_TRIES) {
        DialogResult = false;
      } else {
        //Re-enable controls to allow user to retry login
        txtUserID.IsEnabled = txtPassword.IsEnabled = btnOK.IsEnabled = btnCancel.IsEnabled = true;
        txtPassword.Password = "";
        txtPassword.Focus();
        DialogResult = null;
      }
    } catch (VersionMismatchException ex) {
      LogonDialog.VersionMismatchException = ex;
      DialogResult = false;
      LogOn.RedirectToLoginStatus(appServerUri);
    } catch (Exception ex) {
      //WCF hides the underlying exception in a MessageSecurityException,
      //so in order to see the underlying exception we show the inner exception.
      if (ex is MessageSecurityException && ex.InnerException != null) {
        ExceptionBox.ShowLocale(ex.InnerException, "UnableToLogOn");
      } else {
        ExceptionBox.ShowLocale(ex, "UnableToLogOn");
      }
     
      DialogResult = false;
      LogOn.RedirectToLoginStatus(appServerUri);
    }
    // Runs after every outcome, including a retry; StopLogon shows the buttons again and raises
    // LogonEnded, which saves settings when DialogResult is true.
    StopLogon();
    CloseSplashForm();
  }

  private void btnCancel_ButtonClick(object sender, InputEventArgs e) {
    // Cancel raises LogonEnded directly with false, without StopLogon.
    DialogResult = false;
    OnLogonEnded(this, EventArgs.Empty);
  }

  private void txtUserID_TextChanged(object sender, TextChangedEventArgs e) {
    if (btnOK != null) {
      // OK is enabled only while the user ID is non-empty; the null check covers calls made before
      // btnOK is assigned.
      btnOK.IsEnabled = (txtUserID.Text.Length != 0);
    }
  }

  private void StartLogon() {
    // For an interactive logon, input is locked and the progress indicator takes the place of the
    // buttons while the synchronous logon runs.
    if (AutoLogin == false) {
      txtUserID.IsEnabled = txtPassword.IsEnabled = btnOK.IsEnabled = btnCancel.IsEnabled = false;
      btnOK.Visibility = btnCancel.Visibility = Visibility.Collapsed;
      btnProgress.Visibility = Visibility.Visible;
      _sbProgress.Begin();
      DispatcherHelper.WaitForPriority();
    }
    // Called on both paths; ShowSplashForm does nothing after its first call.
    ShowSplashForm();
    OnLogonStarted(this, EventArgs.Empty);
  }

  private void StopLogon() {
    if (AutoLogin == false) {
      btnOK.Visibility = btnCancel.Visibility = Visibility.Visible;
      _sbProgress.Stop();
      btnProgress.Visibility = Visibility.Collapsed;
    }
    OnLogonEnded(this, EventArgs.Empty);
  }

  /// <summary>
  /// Creates a Session with the dialog's server URI and license type, or re-authenticates the
  /// stored one, then optionally checks for an expired password. Exceptions from CreateSession
  /// other than pending conversions propagate to the caller, which maps them to DialogResult.
  /// </summary>
  private void logOn(string userID, string password, bool promptUpdatePassword) {
    int graceCount;

    // If the session exists, we are switching to an existing session and don't need to create one           
    if (newSession == null) {
      try {
        newSession = LogOn.CreateSession(userID, password, this.appServerUri, this.licenseType, BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType, WinFormsManager.MainForm);
      } catch (ConversionsPendingExceptionSM ex) {
        // Declining rethrows to the caller's handler; accepting retries with the ConvOnly license
        // and flags the session.
        if (LormevexMessageBox.Show(LogOn.GetRunConversionWorkbenchMessage(ex.IsMultitenant),
                                   Strings.ConversionsPending, System.Windows.Forms.MessageBoxButtons.YesNo,
                                   System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) {
          throw;
        }

        //We are going to login in ConvOnly License to allow the user to go to the Conversion WorkBench.
        newSession = LogOn.CreateSession(userID, password, this.appServerUri, Session.LicenseType.ConvOnly, BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType, WinFormsManager.MainForm);
        newSession.ConversionsPending = true;
      }

      // A null result is turned into an exception so the caller's general handler reports it.
      if (newSession == null) {
        DialogResult = false;
        throw new Exception("Invalid Login Credentials");
      }
    } else {
      // An existing session is reused; the fourth argument is true when a session token type is
      // set.
      newSession.SetUser(userID, password, false, (BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType != Ice.Core.SessionTokenType.None), WinFormsManager.MainForm);
    }

    //If the User ID is an email address, need to convert it to the actual User ID so the password is updated properly
    userID = newSession.UserID;

    // Auto-logon passes its own PromptUpdatePassword flag, while DoWorkLogon always passes true.
    if (promptUpdatePassword) {
      // The proxy is disposed once the expiry check and any password change are done.
      using (Ice.Proxy.BO.UserFileImpl bo = WCFServiceSupport.CreateImpl<Ice.Proxy.BO.UserFileImpl>(this.newSession, ImplBase<Ice.Contracts.UserFileSvcContract>.UriPath)) {
        if (bo.IsPasswordExpired(userID, out graceCount)) {
          //Updating the Password must be done on the main thread
          if (this.Dispatcher.Thread.Equals(Thread.CurrentThread)) {
            ChangePassword(userID, graceCount);
          } else {
            // Dispatcher.Invoke blocks this thread until the password prompt finishes on the UI
            // thread.
            this.Dispatcher.Invoke(new Action(() => { ChangePassword(userID, graceCount); }));
          }
        }
      }
    }
  }

  /// <summary>
  /// Offers a password change when the server reports expiry; errors are shown and swallowed, so
  /// logOn goes on and the logon still succeeds.
  /// </summary>
  private void ChangePassword(string userID, int graceCount) {
    try {
      string caption = Strings.PasswordExpired;
      string text = Strings.PasswordExpiredChange(graceCount);
      // Example: graceCount 2 uses the message formatted with 2, while graceCount 0 switches to
      // the final-warning text.
      if (graceCount == 0) {
        text = Strings.PasswordExpiredChangeFinal;
      }

      if (LormevexMessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.YesNo,
                 System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes) {

        using (ChangePasswordForm changePasswordForm = new ChangePasswordForm(this.newSession, userID)) {
          changePasswordForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
          if (changePasswordForm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
            var credentials = this.newSession.ClientCredentials;
            // After a successful change, the password box takes the session's new credential so
            // the field matches it.
            this.txtPassword.Password = credentials.UserName.Password;
          }
        }
      }
    } catch (Exception ex) {
      ExceptionBox.Show(ex);
    }
  }

  /// <summary>
  /// Writes only in Last mode, and only when the value differs from the stored one, which avoids a
  /// redundant save.
  /// </summary>
  private void setLastUserID(string newVal) {
    if (mode == LoginDefaultMode.Last) {
      if (AppSettingsHandler.GetValue(LAST_LOGIN, "") != newVal) {
        AppSettingsHandler.SetValue(LAST_LOGIN, newVal);
      }
    }
  }

  /// <summary>
  /// Also sets the mode field that setLastUserID checks later; when origUserID is returned early,
  /// mode keeps its earlier value.
  /// </summary>
  private string getLoginDefault() {
    if (origUserID.Length > 0) {
      return origUserID;
    }
    string result = "";
    string modeValue = AppSettingsHandler.GetValue(LOGIN_MODE, "");
    // A missing setting falls back to Windows mode, which uses the current OS account name.
    if (modeValue == "") {
      modeValue = "Windows";
    }
    // A value that is not one of the four enum names makes Enum.Parse throw ArgumentException.
    mode = (LoginDefaultMode)Enum.Parse(typeof(LoginDefaultMode), modeValue, true);
    switch (mode) {
      case LoginDefaultMode.Last:
        result = AppSettingsHandler.GetValue(LAST_LOGIN, "");
        break;
      case LoginDefaultMode.Windows:
        result = Environment.UserName;
        break;
      case LoginDefaultMode.None:
        result = "";
        break;
    }
    return result;
  }

  /// <summary>
  /// Prepares a fresh logon against the given server URI. disableUserID locks the ID field, and
  /// AutoLogin is set only from the session token type, ignoring retrieved credentials.
  /// </summary>
  public void ShowLoginDialog(string appServerUri, Session.LicenseType licenseType, string userID, bool disableUserID) {
    reset();
    this.appServerUri = appServerUri;

    this.origUserID = userID;
    this.txtUserID.Text = userID;

    if (disableUserID) {
      this.txtUserID.IsEnabled = false;
    }

    // While few session token mechanisms are supported, Passwords are not
    AutoLogin = (BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType != Ice.Core.SessionTokenType.None);

    // An empty userID leaves origUserID empty, so initialization falls back to the saved default
    // user ID.
    initialization(licenseType);
    ShowLoginDialog();
  }

  /// <summary>
  /// Re-authenticates an existing session: storing it in newSession makes logOn call SetUser
  /// instead of CreateSession. Because reset does not clear licenseType, the license type from the
  /// previous initialization is reused.
  /// </summary>
  public void ShowLoginDialog(Session session, string userID = null, bool disableUserID = false) {
    reset();
    if (!string.IsNullOrEmpty(userID)) {
      this.origUserID = userID;
      this.txtUserID.Text = userID;
      txtUserID.IsEnabled = !disableUserID;
    }
    // While few session token mechanisms are supported, Passwords are not
    AutoLogin = (BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType != Ice.Core.SessionTokenType.None);

    this.newSession = session;
    initialization(this.licenseType);
    ShowLoginDialog();
  }

  /// <summary>
  /// Opens the popup and, for an interactive logon, focuses the user ID after 50 ms, or the
  /// password when the ID field is disabled.
  /// </summary>
  public void ShowLoginDialog() {
    LogonPopup.Open();

    //If we are using automatic logon, don't set focus.
    if (!AutoLogin && !txtPassword.IsFocused) {
      if (txtUserID.IsEnabled == true) {
        UIHelper.SetTimeout(50, this.setUserIDFocus); //needed because the password field gets focus
      } else {
        txtPassword.Focus();
      }
    }
  }

  public void HideLoginDialog() {
    LogonPopup.Close();
  }

  /// <summary>
  /// Runs AutoLogOnUser only when credentials were retrieved or a token type is set, then returns
  /// NewSession, which stays null unless a session was created or supplied.
  /// </summary>
  public Session LogOnUser() {
    DialogResult = null;
    if (DesignerModeHelper.IsInDesignMode) {
      return null;
    }

    if (BaseApp.SessionMgr.AutoLogOnInformation.CredentialsRetrieved || (BaseApp.SessionMgr.AutoLogOnInformation.SessionTokenType != Ice.Core.SessionTokenType.None)) {
      AutoLogOnUser();
    } 
    return NewSession;
  }

  /// <summary>
  /// Copies the stored auto-logon data into the fields, then logs on. Each failure closes the
  /// splash and sets DialogResult to false, and StopLogon always runs to raise LogonEnded.
  /// </summary>
  private void AutoLogOnUser() {
    AutoLogOnInformation autoLogOnInformation = BaseApp.SessionMgr.AutoLogOnInformation;

    try {
      // The later call inside StartLogon then does nothing, because the splash flag is already
      // set.
      ShowSplashForm();
      StartLogon();
      txtUserID.Text = autoLogOnInformation.UserId;
      txtPassword.Password = autoLogOnInformation.Password;   

      logOn(autoLogOnInformation.UserId, autoLogOnInformation.Password, autoLogOnInformation.PromptUpdatePassword);
      DialogResult = true;

    } catch (System.UnauthorizedAccessException ex) {
      // Stored credentials are cleared only when the password-update prompt flag is set.
      if (autoLogOnInformation.PromptUpdatePassword == true) {
        AppSettingsHandler.ClearCredentials();
      }
      CloseSplashForm();
      ExceptionBox.ShowLocale(ex, "UnableToLogOn");
      DialogResult = false;
    } catch (Ice.Core.OpenIdConnect.LogonCanceledException) {
      CloseSplashForm();
      DialogResult = false;
    } catch (Exception ex) {
      CloseSplashForm();
      ExceptionBox.ShowLocale(ex, "UnableToLogOn");
      DialogResult = false;
    } finally {
      StopLogon();
    }
  }

  //This function does not dispose the splash image because other windows use it.
  internal static void ShowSplashForm() {
    try {
      // The flag is set before showing, so a failed show is not retried.
      if (splashWasShown) {
        return;
      }
      splashWasShown = true;
      // An empty SplashImage setting skips the form.
      if (AppSettingsHandler.SplashImage != "") {
        SplashForm.Show();
      }
    } catch { } //Ignore image failures from corrupted images
  }

  // This function does not dispose the splash image because other windows use it.
  internal static void CloseSplashForm() {
    try {
      SplashForm.Close();
    } catch { } //Ignore image failures from corrupted images
  }

  /// <summary>
  /// Saves the classic-menu choice at once; checking it unchecks the home-page box when the web
  /// home page is available, keeping the two exclusive.
  /// </summary>
  private void chkClassic_CheckChg(object sender, System.Windows.RoutedEventArgs e) {
    bool isChecked = chkClassic.IsChecked.HasValue && chkClassic.IsChecked.Value == true;
    IceShell.Properties.Settings.Default.LaunchClassicMenu = isChecked;
    IceShell.Properties.Settings.Default.Save();
    if (isChecked && ActiveHomePageIsAvailable) {
      if (chkActiveHomepage.IsChecked.Value) {
        chkActiveHomepage.IsChecked = false;
      }
    }
  }

  public string TitleText {
    get {
      // Auto-logon shows no title.
      if (!AutoLogin) {
        return Strings.App_LogonDlg_Login;
      }
      return string.Empty;
    }
  }
  public string CapsLockOnText => Strings.App_LogonDlg_CapsLockOn;
  public string ClassicCheckBoxText => Strings.App_LogonDlg_Classic;
  public string KineticHomepageText => Strings.App_LogonDlg_KineticHomepage;
  public string LoggingInText => Strings.App_LogonDlg_LoggingIn;
  public string PasswordText => Strings.App_LogonDlg_Password;
  public string UserNameText => Strings.App_LogonDlg_UserName;

  private void chkActiveHomepage_Checked(object sender, System.Windows.RoutedEventArgs e) {
    // Other half of the exclusion enforced in chkClassic_CheckChg.
    chkClassic.IsChecked = false;
  }
  private void chkActiveHomepage_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
  }

  /// <summary>
  /// Interactive first logon copies the checkbox into WebHomePageMode and saved settings; a
  /// LaunchType setting equal to LAUNCH_TYPE_KINETIC forces web mode on, while the saved setting
  /// still follows the checkbox. Auto-logon derives web mode from the session's launch type, and a
  /// manual change-user changes nothing.
  /// </summary>
  private void SaveActiveHomePageSetting() {
    if (!AutoLogin && !IsInChangeUser) {
      bool isChecked = chkActiveHomepage.IsChecked.HasValue && chkActiveHomepage.IsChecked.Value == true;
      bool wasChecked = IceShell.Properties.Settings.Default.ShowActiveHomePage;
      BaseApp.SessionMgr.WebHomePageMode = isChecked;
      string launchType = AppSettingsHandler.GetValue(LAUNCH_TYPE, "");
      if (launchType.Equals(LAUNCH_TYPE_KINETIC, StringComparison.OrdinalIgnoreCase)) {
        BaseApp.SessionMgr.WebHomePageMode = true;
      }
      IceShell.Properties.Settings.Default.ShowActiveHomePage = isChecked;
      IceShell.Properties.Settings.Default.Save();
    } else if (AutoLogin) {
      BaseApp.SessionMgr.WebHomePageMode = newSession.LaunchType == LaunchType.ForcedWebMode;
    }
  }
  private void chkActiveHomepage_Initialized(object sender, EventArgs e) {

  }

  /// <summary>
  /// Launch arguments take precedence over saved preferences in this order: forced web mode with
  /// the web home page available, HspLaunch, then forced classic mode. Each of these writes its
  /// settings and returns.
  /// </summary>
  private void initCheckboxes() {
    //we skip any setup if this is change user for checkboxes on a running session
    if (this.IsInChangeUser) {
      return;
    }
    if ((Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.ForcedWebMode) && ActiveHomePageIsAvailable) {
      this.chkActiveHomepage.IsChecked = true;
      this.chkClassic.IsChecked = false;
      IceShell.Properties.Settings.Default.LaunchClassicMenu = false;
      IceShell.Properties.Settings.Default.Save();
      return;
    }
    if (Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.HspLaunch) {
      this.chkActiveHomepage.IsChecked = false;
      this.chkClassic.IsChecked = false;
      IceShell.Properties.Settings.Default.ShowActiveHomePage = false;
      IceShell.Properties.Settings.Default.LaunchClassicMenu = false;
      IceShell.Properties.Settings.Default.Save();
      return;
    }
    if (Ice.Lib.CommandArguments.Current.LaunchType == LaunchType.ForcedClassicMode) {
      this.chkActiveHomepage.IsChecked = false;
      this.chkClassic.IsChecked = true;
      IceShell.Properties.Settings.Default.ShowActiveHomePage = false;
      IceShell.Properties.Settings.Default.LaunchClassicMenu = true;
      IceShell.Properties.Settings.Default.Save();
      return;
    }

    // Without a forced launch type, saved settings seed the boxes, and the classic box is restored
    // only when the home-page box ends up unchecked.
    if (this.ActiveHomePageIsAvailable) {
      this.chkActiveHomepage.IsChecked = IceShell.Properties.Settings.Default.ShowActiveHomePage;
      if (!this.chkActiveHomepage.IsChecked.Value) {
        this.chkClassic.IsChecked = IceShell.Properties.Settings.Default.LaunchClassicMenu;
      }
    } else {
      this.chkClassic.IsChecked = IceShell.Properties.Settings.Default.LaunchClassicMenu;
    }
  }
}
