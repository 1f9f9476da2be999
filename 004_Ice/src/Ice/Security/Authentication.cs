using System;
using System.Collections.Generic;
using Brironix.ServiceModel.Wcf.Security;

namespace Ice.Security
{
	/// <summary>
	/// Provides helper methods for working with authentication modes.
	/// </summary>
	public static class Authentication
	{
		/// <summary>
		/// Fixed to the WCF implementation when the type is first used; the class offers no way to
		/// replace it.
		/// </summary>
		private static IAuthentication implementation;

		static Authentication()
		{
			implementation = new AuthenticationWcf();
		}

		/// <summary>
		/// Returns true if the authentication mode is Azure Active Directory, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		public static bool IsAzureAD(string modeName)
		{
			return implementation.IsAzureAD(modeName);
		}

		/// <summary>
		/// Returns true if the authentication mode is Identity Provider, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		public static bool IsIdentityProvider(string modeName)
		{
			return implementation.IsIdP(modeName);
		}

		/// <summary>
		/// Returns true if the authentication mode is Identity Provider, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		[Obsolete("Use IsIdentityProvider instead.")]
		public static bool IsIdP(string modeName)
		{
			return IsIdentityProvider(modeName);
		}

		/// <summary>
		/// Returns true if the authentication mode is Windows, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		public static bool IsWindows(string modeName)
		{
			return implementation.IsWindows(modeName);
		}

		/// <summary>
		/// Gets the authentication mode enum that corresponds to the name.
		/// </summary>
		/// <param name="modeName">The authentication mode name to convert.</param>
		public static AuthenticationMode GetMode(string modeName)
		{
			return implementation.GetMode(modeName);
		}

		/// <summary>
		/// Returns the most appropriate authentication description.
		/// </summary>
		/// <param name="authenticationMode">The authentication mode enum to convert.</param>
		public static string GetModeDescription(AuthenticationMode authenticationMode)
		{
			return implementation.GetModeDescription(authenticationMode);
		}

		/// <summary>
		/// Returns the authentication mode name for use in config files.
		/// </summary>
		/// <param name="authenticationMode">The authentication mode enum to convert.</param>
		public static string GetModeName(AuthenticationMode authenticationMode)
		{
			return implementation.GetModeName(authenticationMode);
		}

		/// <summary>
		/// Gets the list of recognized authentication mode names.
		/// </summary>
		/// <param name="includeIdP">Specifies whether to include Identity Provider.</param>
		/// <param name="includeToken">Specifies whether to include Token.</param>
		/// <param name="includeAzureAD">Specifies whether to include Azure Active Directory.</param>
		public static IEnumerable<string> GetModeNames(bool includeIdP = true, bool includeToken = false, bool includeAzureAD = true, bool includeTcpBinary = true)
		{
			return implementation.GetModeNames(includeIdP, includeToken, includeAzureAD, includeTcpBinary);
		}

		/// <summary>
		/// Gets the list of recognized authentication mode names.
		/// </summary>
		/// <param name="includeIdP">Specifies whether to include Identity Provider.</param>
		/// <param name="includeToken">Specifies whether to include Token.</param>
		[Obsolete("Use GetModeNames() instead.")]
		public static IEnumerable<string> GetAuthenticationModeNames(bool includeIdP = true, bool includeToken = false)
		{
			// Leaves out the includeAzureAD and includeTcpBinary choices, so they keep their
			// defaults, true and true.
			return GetModeNames(includeIdP, includeToken);
		}
	}
}
