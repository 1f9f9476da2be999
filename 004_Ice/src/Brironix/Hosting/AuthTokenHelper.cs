/*
 * Builds and recognises token-login user names, which are the fixed prefix, a colon and a trimmed
 * user id. UserName adds the prefix, UserId strips it again, UseTokenAuth tests for it, and
 * CheckUserName compares a login name with a built one ignoring case.
 */
using System;
using System.Security.Principal;

namespace Brironix.Hosting
{
	/// <summary>
	/// Helper class for dealing with JWT.
	/// </summary>
	public class AuthTokenHelper
	{
		private const string LoginPrefix = "urn:epic:authtoken";

		public static readonly string HeaderName = "AuthToken"; 
		public static readonly string HeaderNamespace = "urn:epic:headers:AuthToken"; 

		public static readonly string TokenAuthenticationEnabledAppSetting = "TokenAuthenticationEnabled";
		public static readonly string TokenSignKeyAppSetting = "TokenSignKey";
		public static readonly string TokenMaxLifeTimeAppSetting = "TokenMaxLifeTime";

		public static string UserName(string userId)
        {
			// Example: " bob " becomes the prefix plus ":bob"; a null id throws on Trim.
			return LoginPrefix + ":" + userId.Trim();
        }
		
		public static string UserId(string username)
        {
			if (UseTokenAuth(username))
            {
				// The extra 1 skips the colon, so the prefix plus ":bob" gives back "bob".
				return username.Substring(LoginPrefix.Length + 1);
            }
			return username;
        }

		public static bool UseTokenAuth(string userId)
		{
			if (userId == null)
            {
				return false;
            }
			return userId.StartsWith(LoginPrefix);
		}

		/// <summary>
		/// A null userId throws here through UserName rather than returning false.
		/// </summary>
		public static bool CheckUserName(string loginName, string userId)
        {
            return string.Equals(loginName, UserName(userId), StringComparison.OrdinalIgnoreCase);
		}
	}
}
