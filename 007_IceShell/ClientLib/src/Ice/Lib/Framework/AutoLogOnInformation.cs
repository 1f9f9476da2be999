using Ice.Core;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// How the client logs on without asking: the user and password kept in the sysconfig
	/// (UserID/Password), Windows single sign-on, or a token.
	/// </summary>
	public class AutoLogOnInformation
	{
		public AutoLogOnInformation()
		{
			this.UserId = AppSettingsHandler.GetValue("UserID", string.Empty);
			this.Password = AppSettingsHandler.GetValue("Password", string.Empty);
			this.CredentialsRetrieved = this.UserId.Length > 0 && this.Password.Length > 0;
			this.IsSingleSignOn = Ice.Security.Authentication.IsWindows(AppSettingsHandler.AuthenticationMode);
			this.PromptUpdatePassword = !this.CredentialsRetrieved;
		}

		public string UserId { get; }

		public string Password { get; }

		/// <summary>
		/// True when the sysconfig holds a user and password to log on with.
		/// </summary>
		public bool CredentialsRetrieved { get; }

		public bool IsSingleSignOn { get; }

		public bool PromptUpdatePassword { get; }

		public SessionTokenType SessionTokenType { get; set; } = SessionTokenType.None;
	}
}
