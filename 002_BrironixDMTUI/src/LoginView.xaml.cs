/*
 * Code-behind for the login form. It keeps the password box and the LoginViewModel in step, sets
 * the first focus and shows a caps-lock warning. It also switches between a user name and password
 * panel and an external sign-in panel according to the selected environment's endpoint binding. It
 * reaches the view model through DataContext, so these handlers expect that context to be a
 * LoginViewModel.
 */
using System;

namespace Brironix.DMT.UI
{
    public partial class LoginView : System.Windows.Controls.UserControl
    {
        public LoginView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The password box text is not bound, so every change is copied into the view model's
        /// Password by hand.
        /// </summary>
        private void Password_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.DataContext as LoginViewModel).Password = Password.Password;
        }

        private void LoginView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Fills the box from the view model, which may already hold a configured password,
            // then focuses the first empty field: user name first, otherwise password, otherwise
            // neither.
            Password.Password = (this.DataContext as LoginViewModel).Password;

            if (string.IsNullOrEmpty(UserName.Text))
            {
                this.UserName.Focus();
            }
            else
            {
                if (string.IsNullOrEmpty(Password.Password))
                {
                    Password.Focus();
                }
            }
        }

        /// <summary>
        /// Checks keypresses for the Caploocked key.
        /// </summary>
        private void UserControl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only releases of the Caps Lock key itself are checked, so the message changes when
            // that key is pressed, not when the form opens.
            if (e.Key == System.Windows.Input.Key.Capital)
            {
                if (e.IsToggled)
                {
                    CapsMsg.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    CapsMsg.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void EnvironmentDropDown_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var selectedEnvironment = this.environmentDropDown.SelectedItem as Utilities.BrironixEnvironment;

            // Azure and identity-provider bindings hide the credentials panel and differ only in
            // the button text; every other binding shows the credentials; the two Azure names also
            // select the Azure logon in LoginViewModel.Login.
            if (selectedEnvironment.EndpointBinding.Equals("HttpsBinaryAzureChannel", StringComparison.OrdinalIgnoreCase) || selectedEnvironment.EndpointBinding.Equals("HttpsOffloadBinaryAzureChannel", StringComparison.OrdinalIgnoreCase))
            {
                otherLoginProviderCanvas.Visibility = System.Windows.Visibility.Visible;
                credentialsCanvas.Visibility = System.Windows.Visibility.Hidden;
                otherLoginProviderText.Text = "Login with Azure AD";
            }else if (selectedEnvironment.EndpointBinding.Equals("HttpsBinaryIdpChannel", StringComparison.OrdinalIgnoreCase) || selectedEnvironment.EndpointBinding.Equals("HttpsOffloadBinaryIdpChannel", StringComparison.OrdinalIgnoreCase))
            {
                otherLoginProviderCanvas.Visibility = System.Windows.Visibility.Visible;
                credentialsCanvas.Visibility = System.Windows.Visibility.Hidden;
                otherLoginProviderText.Text = "Login with Identity Provider";
            }
            else
            {
                otherLoginProviderCanvas.Visibility = System.Windows.Visibility.Hidden;
                credentialsCanvas.Visibility = System.Windows.Visibility.Visible;
            }

        }
    }


}
