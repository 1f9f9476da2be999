namespace Ice.Lib
{
	/// <summary>
	/// An access token and how many seconds it stays valid.
	/// </summary>
	public class LoginTokenInformation
	{
		public LoginTokenInformation(string tokenValue, int tokenLifetimeInSecs)
		{
			this.TokenValue = tokenValue;
			this.TokenLifetimeInSecs = tokenLifetimeInSecs;
		}

		public string TokenValue { get; }

		public int TokenLifetimeInSecs { get; }
	}
}
