namespace Ice.Core
{
	/// <summary>
	/// How a session was authenticated: with a user name and password, or with a token from an
	/// identity provider.
	/// </summary>
	public enum SessionTokenType
	{
		None = 0,
		NoToken = None,
		Windows,
		Azure,
		IdentityProvider,
	}
}
