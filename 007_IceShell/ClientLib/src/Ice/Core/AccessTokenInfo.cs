using System;

namespace Ice.Core
{
	/// <summary>
	/// An access token and when it expires.
	/// </summary>
	public class AccessTokenInfo
	{
		public AccessTokenInfo(string accessToken, DateTimeOffset expiresOn)
		{
			this.AccessToken = accessToken;
			this.ExpiresOn = expiresOn;
		}

		public string AccessToken { get; }

		public DateTimeOffset ExpiresOn { get; }
	}
}
