using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brironix.ServiceModel.Resources;

namespace Ice.Security
{
	/// <summary>
	/// Provides helper methods for working with authentication modes.
	/// </summary>
	internal class AuthenticationAsp : IAuthentication
	{
		/// <summary>
		/// Returns true if the authentication mode is Azure Active Directory, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		public bool IsAzureAD(string modeName)
		{
			return GetMode(modeName) == AuthenticationMode.AzureAD;
		}

		/// <summary>
		/// Returns true if the authentication mode is Identity Provider, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		public bool IsIdP(string modeName)
		{
			return GetMode(modeName) == AuthenticationMode.IdentityProvider;
		}

		/// <summary>
		/// Returns true if the authentication mode is Windows, otherwise false.
		/// </summary>
		/// <param name="modeName">The authentication mode to examine.</param>
		public bool IsWindows(string modeName)
		{
			return GetMode(modeName) == AuthenticationMode.Windows;
		}

		/// <summary>
		/// Gets the authentication mode enum that corresponds to the name.
		/// </summary>
		/// <param name="modeName">The authentication mode name to convert.</param>
		public AuthenticationMode GetMode(string modeName)
		{
			// Matching ignores case, so "azuread" and "AZUREAD" are both accepted.
			if (string.Equals(modeName, "AzureAD", StringComparison.OrdinalIgnoreCase))
				return AuthenticationMode.AzureAD;
			if (string.Equals(modeName, "Basic", StringComparison.OrdinalIgnoreCase))
				return AuthenticationMode.Basic;
			if (string.Equals(modeName, "IdentityProvider", StringComparison.OrdinalIgnoreCase))
				return AuthenticationMode.IdentityProvider;
			// "IdP" is an accepted alias; GetModeName always returns "IdentityProvider" for it, so
			// a name read this way does not round-trip as written.
			if (string.Equals(modeName, "IdP", StringComparison.OrdinalIgnoreCase))
				return AuthenticationMode.IdentityProvider;
			if (string.Equals(modeName, "Token", StringComparison.OrdinalIgnoreCase))
				return AuthenticationMode.Token;
			if (string.Equals(modeName, "Windows", StringComparison.OrdinalIgnoreCase))
				return AuthenticationMode.Windows;

			// Null, empty and unknown names all throw here; no mode is used as a fallback.
			throw new ArgumentException(Strings.InvalidAuthenticationMode(modeName), nameof(modeName));   
		}

		/// <summary>
		/// Returns the most appropriate authentication description.
		/// </summary>
		/// <param name="authenticationMode">The authentication mode enum to convert.</param>
		public string GetModeDescription(AuthenticationMode authenticationMode)
		{
			switch (authenticationMode)
			{
				case AuthenticationMode.AzureAD:
					return "Azure Active Directory";
				case AuthenticationMode.IdentityProvider:
					return "Identity Provider";
				default:
					// Other modes use their config name as the description.
					return GetModeName(authenticationMode);
			}
		}

		/// <summary>
		/// Returns the authentication mode name for use in config files.
		/// </summary>
		/// <param name="authenticationMode">The authentication mode enum to convert.</param>
		public string GetModeName(AuthenticationMode authenticationMode)
		{
			switch (authenticationMode)
			{
				case AuthenticationMode.AzureAD:
					return "AzureAD";
				case AuthenticationMode.Basic:
					return "Basic";
				case AuthenticationMode.IdentityProvider:
					return "IdentityProvider";
				case AuthenticationMode.Token:
					return "Token";
				case AuthenticationMode.Windows:
					return "Windows";
				default:
					// Raised for any value outside the five named modes, including ones cast from
					// integers.
					throw new InvalidEnumArgumentException(nameof(authenticationMode), (int)authenticationMode, typeof(AuthenticationMode));
			}
		}

		public IEnumerable<string> GetModeNames(bool includeIdP, bool includeToken, bool includeAzureAD, bool includeTcpBinary)
		{
			var result = new List<string>();
			// Basic and Windows are always listed; the other modes depend on the flags.
			result.Add(GetModeName(AuthenticationMode.Basic));
			result.Add(GetModeName(AuthenticationMode.Windows));
			if (includeAzureAD)
				result.Add(GetModeName(AuthenticationMode.AzureAD));
			if (includeIdP)
				result.Add(GetModeName(AuthenticationMode.IdentityProvider));
			if (includeToken)
				result.Add(GetModeName(AuthenticationMode.Token));
			// includeTcpBinary has no effect in this implementation.
			return result;
		}
	}
}
