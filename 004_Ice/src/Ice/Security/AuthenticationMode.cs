namespace Ice.Security
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Specifies the application authentication type.
    /// </summary>
    public enum AuthenticationMode
    {
        /// <summary>
        /// Windows authentication.
        /// </summary>
        Windows,

        /// <summary>
        /// Azure Active Directory authentication.
        /// </summary>
        AzureAD,

        /// <summary>
        /// Identity Provider authentication.
        /// </summary>
        IdentityProvider,

        /// <summary>
        /// Identity Provider authentication.
        /// </summary>
        [Obsolete("Use IdentityProvider instead.")]
        IdP = IdentityProvider,

        /// <summary>
        /// WebLogon authentication
        /// </summary>
        Token,

        /// <summary>
        /// Basic authentication implemented as part of the Servlets authentication
        /// </summary>
        Basic
    }

    /// <summary>
    /// Provides authentication functionality.
    /// </summary>
    internal interface IAuthentication
    {
        /// <summary>
        /// Checks whether specified authentication mode is Azure AD.
        /// </summary>
        /// <param name="modeName">Authentication mode to check against Azure AD.</param>
        /// <returns><c>true</c> if the mode is Azure AD, <c>false</c> otherwise.</returns>
        bool IsAzureAD(string modeName);

        /// <summary>
        /// Checks whether specified authentication mode is Identity Provider.
        /// </summary>
        /// <param name="modeName">Authentication mode to check against Identity Provider.</param>
        /// <returns><c>true</c> if the mode is Identity Provider, <c>false</c> otherwise.</returns>
        bool IsIdP(string modeName);

        /// <summary>
        /// Checks whether specified authentication mode is Windows.
        /// </summary>
        /// <param name="modeName">Authentication mode to check against Windows.</param>
        /// <returns><c>true</c> if the mode is Windows, <c>false</c> otherwise.</returns>
        bool IsWindows(string modeName);

        /// <summary>
        /// Retrieves the authentication mode using the specified name.
        /// </summary>
        /// <param name="modeName">Authentication mode name.</param>
        /// <returns>Matching <see cref="AuthenticationMode"/>, <see cref="AuthenticationMode.Windows"/> otherwise.</returns>
        AuthenticationMode GetMode(string modeName);

        /// <summary>
        /// Retrieves a description for the specified authentication mode.
        /// </summary>
        /// <param name="authenticationMode">Authentication mode to retrieve a description for.</param>
        /// <returns>Authentication mode description.</returns>
        string GetModeDescription(AuthenticationMode authenticationMode);

        /// <summary>
        /// Retrieves the name for the specified authentication mode.
        /// </summary>
        /// <param name="authenticationMode">Authentication mode to retrieve a name for.</param>
        /// <returns>Authentication mode name.</returns>
        string GetModeName(AuthenticationMode authenticationMode);

        /// <summary>
        /// Retrieves names of all authentication modes an optionally excluding specific ones.
        /// </summary>
        /// <param name="includeIdP">Idicates whether to include IdentityProvider mode.</param>
        /// <param name="includeToken">Idicates whether to include Token mode.</param>
        /// <param name="includeAzureAD">Idicates whether to include Azure AD mode.</param>
        /// <param name="includeTcpBinary">Idicates whether to include NetTcp mode.</param>
        /// <returns>Collection of authentication mode names.</returns>
        IEnumerable<string> GetModeNames(
            bool includeIdP, bool includeToken, bool includeAzureAD, bool includeTcpBinary);
    }
}
