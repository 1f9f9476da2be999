/*
 * Holds the login form's state and signs in to a chosen environment. The constructor picks a
 * starting environment, one named default or else the first listed. It lets saved settings and
 * then command-line arguments replace that choice, publishes the result to Util, the session and
 * DMTBootstrapper, and sets AutoLogin when enough is known. Login sets the session's endpoint
 * binding, calls Authenticator and warns about a license close to expiry; on success it saves the
 * choices and closes. Cancel closes with Success false, and DMTBootstrapper reads Success after
 * the dialog closes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Brironix.DMT.Lib;
using Brironix.DMT.UI.Utilities;
using static Brironix.DMT.UI.Utilities.UIConstants;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Implements the Login view model.
    /// </summary>
    public class LoginViewModel : ViewModelBase, IHaveDisplayName, IAutoRun
    {
        private string _connectionURL;
        private bool _sso;
        private string _userName;
        private string _password;
        private bool _classicStyle;
        private bool _success;
        private string _displayName;
        private bool _autoLogin;
        private BrironixEnvironment _environment;
        private DMTSession _session;
        private DMTAppPropertiesDocument _properties;
        private readonly Arguments _arguments;

        /// <summary>
        /// Gets the list of configured environments populated to the drop
        /// down list.
        /// </summary>
        public IList<BrironixEnvironment> Environments { get; private set; }

        /// <summary>
        /// Gets or sets the environment.
        /// </summary>
        public BrironixEnvironment Environment
        {
            get
            {
                return this._environment;
            }

            set
            {
                // Choosing an environment overwrites URL, Sso, user name and password with that
                // environment's values, so anything set before the change is lost.
                this._environment = value;
                this.ConnectionURL = value.AppServerUrl;
                this.Sso = value.Sso;
                this.UserName = value.UserName;
                this.Password = value.Password;
                this.OnPropertyChanged("Environment");
            }
        }

        /// <summary>
        /// Gets or sets the connection URL.
        /// </summary>
        public string ConnectionURL
        {
            get
            {
                return this._connectionURL;
            }

            private set
            {
                this._connectionURL = value;
                this.OnPropertyChanged("ConnectionURL");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sso.
        /// </summary>
        public bool Sso
        {
            get
            {
                return this._sso;
            }

            set
            {
                this._sso = value;
                this.OnPropertyChanged("Sso");
            }
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                return this._userName;
            }

            set
            {
                this._userName = value;
                this.OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        public string Password
        {
            get
            {
                return this._password;
            }

            set
            {
                this._password = value;
                this.OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the classic UI style.
        /// </summary>
        public bool ClassicStyle
        {
            get
            {
                return this._classicStyle;
            }

            set
            {
                this._classicStyle = value;
                this.OnPropertyChanged("ClassicStyle");
            }
        }

        /// <summary>
        /// Gets a value indicating whether login was successful.
        /// </summary>
        public bool Success
        {
            get
            {
                return this._success;
            }

            private set
            {
                this._success = value;
                this.OnPropertyChanged("Success");
            }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }

            set
            {
                this._displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets a value indicating whether to automatically log in.
        /// This happens when all of the login settings are valid.
        /// </summary>
        public bool AutoLogin
        {
            get
            {
                return this._autoLogin;
            }

            private set
            {
                this._autoLogin = value;
                this.OnPropertyChanged("AutoLogin");
            }
        }

        public string CapsLockVisibility
        {
            get
            {
                // Reads the key state on each get and returns the text of a Visibility value; no
                // change notification is raised for it here, so a binding keeps the value from its
                // last read.
                string capsLockVisibility = "Hidden";
                if (Keyboard.IsKeyToggled(Key.Capital))
                {
                    capsLockVisibility = "Visible";
                }

                return capsLockVisibility;
            }
        }

        /// <summary>
        /// Perform the Login.
        /// The thread waits until the login process completes.
        /// </summary>
        public void Login()
        {
            try
            {
                using (new WaitCursor())
                {
                    // Set before logging on so the logon uses the selected binding; it stays set
                    // even if the logon fails.
                    _session.EndpointBinding = this.Environment.EndpointBinding;

                    // The two Azure bindings log on with only the environment name, ignoring Sso,
                    // user name and password.
                    if (this.Environment.EndpointBinding.Equals("HttpsBinaryAzureChannel", StringComparison.OrdinalIgnoreCase) || this.Environment.EndpointBinding.Equals("HttpsOffloadBinaryAzureChannel", StringComparison.OrdinalIgnoreCase))
                    {
                        Authenticator.Logon(_session, this.Environment.EnvironmentName, true);
                    }
                    else
                    {
                        Authenticator.Logon(_session, this.Sso, this.UserName, this.Password, this.Environment.EnvironmentName);
                    }

                    // Reached only if Logon returned without throwing; a thrown exception leaves
                    // Success unchanged and skips the save below.
                    this.Success = true;
                }

                // The license warning is skipped when Source or Import was given on the command
                // line.
                if (_arguments["Source"] == null && _arguments["Import"] == null)
                {
                    if (this._session.LicenseExpiry.HasValue)
                    {
                        TimeSpan timeSpan = this._session.LicenseExpiry.Value - DateTime.Now;
                        // Days is truncated toward zero, so expiry in 14.9 days shows 14; expiry
                        // in 0.5 days gives 0 and no message; 15 days or more, or a date already
                        // past, also shows nothing.
                        int days = timeSpan.Days;
                        if (days > 0 && days < 15)
                        {
                            MessageBox.Show(string.Format("Your DMT license will expire in {0} days", days), "DMT License", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // A missing file during logon is reported as an installation problem and any other
                // failure as a login error; neither is rethrown, and the dialog stays open.
                MessageBox.Show("Error: Ensure DMT is running from your Brironix Client directory\n " + ex.Message, "Installation Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error : " + ex.Message, "Login Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            if (this.Success)
            {
                // Saves environment, user name, Sso and style for the next start; the password is
                // not written here.
                this._properties.SingleSignOn = this.Sso;
                this._properties.BrironixEnvironment = this.Environment.EnvironmentName;
                this._properties.Username = this.UserName;
                this._properties.ClassicMode = this.ClassicStyle;
                this._properties.Save();
                this._close();
            }
        }

        /// <summary>
        /// Perform cancel.
        /// </summary>
        public void Cancel()
        {
            // DMTBootstrapper reads Success after the dialog closes and exits the process when it
            // is false.
            this.Success = false;
            this._close();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel" /> class.
        /// </summary>
        /// <param name="arguments">The application arguments.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="windowManager">The window manager.</param>
        /// <param name="session">The DMT session object.</param>
        public LoginViewModel(Arguments arguments, DMTAppPropertiesDocument properties, DMTWindowManager windowManager, DMTSession session)
            : base(windowManager)
        {
            this._arguments = arguments;
            this._properties = properties;
            this._session = session;
            this.DisplayName = "Data Management Tool";

            // When no environments are configured, none is chosen here and the next helper
            // receives null.
            this.Environments = ConfigurationHelper.GetEnvironments(this._session);
            if (this.Environments.Count > 0)
            {
                var environment = this.Environments.FirstOrDefault(x => x.EnvironmentName.Equals("default", StringComparison.OrdinalIgnoreCase));
                if (environment == null)
                {
                    this.Environment = this.Environments[0];
                }
                else
                {
                    this.Environment = environment;
                }
            }

            // Order matters: each helper receives the previous choice and its result goes through
            // the setter, so the command-line step runs last and its result is the one kept.
            this.Environment = ConfigurationHelper.GetFieldsFromAppPropertiesDocument(this._properties, this.Environments, this.Environment);
            // ClassicStyle comes only from the saved settings document.
            this.ClassicStyle = properties.ClassicMode;

            this.Environment = ConfigurationHelper.GetFieldsFromCommandArguments(this._arguments, this.Environments, this.Environment);

            // Applied as soon as the final environment is known and before any login, so logging,
            // the session and the statics on DMTBootstrapper follow it even if the user cancels.
            Util.LogExceptionStackTrace = this.Environment.LogExceptionStackTrace;
            this._session.EndpointBinding = this.Environment.EndpointBinding;
            DMTBootstrapper.cryptographyRegime = this.Environment.CryptographyRegime;
            DMTBootstrapper.dmtDocumentationURL = this.Environment.DMTDocumentationURL;

            // check for complete setup
            if (this.Environment != null)
            {
                // Auto-login needs an environment name, a user name and a password, or Sso alone;
                // for example, Sso true with an empty password still qualifies.
                if (((!string.IsNullOrEmpty(this.Environment.EnvironmentName) && !string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.Password)) || this.Sso))
                {
                    this.AutoLogin = true;
                }
            }
        }

        /// <summary>
        /// Performs AutoLogin.
        /// </summary>
        public void AutoRun()
        {
            // Does nothing unless the constructor found a complete setup; otherwise it runs the
            // same Login as the button, including its error boxes.
            if (this.AutoLogin)
            {
                this.Login();
            }
        }
    }
}
