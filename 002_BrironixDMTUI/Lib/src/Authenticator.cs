using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Brironix.DMT.Lib.Contracts;
using Ice.Contracts;
using Ice.Proxy.Lib;
using Brironix.DMT.Lib.Proxy;
using Brironix.ServiceModel.Channels;
using AzureAD;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Logs the DMT on to the application server of an environment (a .sysconfig file in the
    /// client's Config folder) and reads the DMT licence and the user's rights into the session.
    /// The logon fails when the server holds no DMT licence, when the licence has expired or
    /// when it does not cover the session's company.
    /// </summary>
    public static class Authenticator
    {
        /// <summary>
        /// The licensable module that lets a DMT licence import historical data.
        /// </summary>
        public static readonly Guid HistoricalModuleID = new Guid("5D3C1A7E-2B64-4F0E-9C1D-7A8B6E4F2D10");

        /// <summary>
        /// Logs on with the user name and password, or with the Windows account when sso is set.
        /// </summary>
        public static void Logon(DMTSession dmtSession, bool sso, string userName, string password, string environmentName)
        {
            ReadEnvironment(dmtSession, environmentName);

            if (sso)
            {
                // The Windows account of the process logs on; no name or password is sent.
                userName = null;
                password = null;
            }
            else if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("A user name is required to log on.");
            }

            SessionModData data = OpenSession(dmtSession, userName, password, null);
            ReadLicence(dmtSession, data);
        }

        /// <summary>
        /// Logs on through Azure AD with the directory and application ids of the environment's
        /// .sysconfig file: Azure AD signs the user in, and each call sends its access token.
        /// </summary>
        public static void Logon(DMTSession dmtSession, string environmentName, bool azureAD)
        {
            XmlDocument document = ReadEnvironment(dmtSession, environmentName);

            string directoryID = GetSetting(document, "AzureADDirectoryID");
            string clientAppID = GetSetting(document, "AzureADNativeClientAppID");
            string serverAppID = GetSetting(document, "AzureADWebAppID");
            SessionModData data = OpenSession(dmtSession, null, null, refresh => SignInService.AcquireToken(directoryID, clientAppID, serverAppID, refresh));
            ReadLicence(dmtSession, data);
        }

        /// <summary>
        /// Reads the environment's server address and binding settings into the session and
        /// returns the environment's settings.
        /// </summary>
        private static XmlDocument ReadEnvironment(DMTSession dmtSession, string environmentName)
        {
            string configFile = Path.Combine(Path.Combine(dmtSession.BrironixClientDirectory, "Config"), environmentName + ".sysconfig");
            if (!File.Exists(configFile))
            {
                throw new FileNotFoundException("The configuration file was not found: " + configFile, configFile);
            }

            var document = new XmlDocument { XmlResolver = null };
            document.Load(configFile);

            dmtSession.EnvironmentName = environmentName;
            dmtSession.Appserver = GetSetting(document, "AppServerURL");
            if (string.IsNullOrEmpty(dmtSession.Appserver))
            {
                throw new InvalidOperationException("The configuration file " + configFile + " has no AppServerURL.");
            }

            string binding = GetSetting(document, "EndpointBinding");
            if (string.IsNullOrEmpty(dmtSession.EndpointBinding) && !string.IsNullOrEmpty(binding))
            {
                dmtSession.EndpointBinding = binding;
            }

            dmtSession.DnsIdentity = GetSetting(document, "DnsIdentity");

            bool validate;
            dmtSession.ValidateWcfCertificate = bool.TryParse(GetSetting(document, "ValidateWcfCertificate"), out validate) && validate;
            return document;
        }

        /// <summary>
        /// The value attribute of the first element of that name, ignoring case; null if none.
        /// </summary>
        private static string GetSetting(XmlDocument document, string name)
        {
            foreach (XmlElement element in document.GetElementsByTagName("*"))
            {
                if (element.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase) && element.HasAttribute("value"))
                {
                    return element.GetAttribute("value");
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the server session for the user, or for the user of the access token, and reads
        /// the session's company and companies.
        /// </summary>
        private static SessionModData OpenSession(DMTSession dmtSession, string userName, string password, Func<bool, string> getAccessToken)
        {
            dmtSession.UserID = userName;
            dmtSession.Password = password;
            dmtSession.GetAccessTokenFunc = getAccessToken;
            dmtSession.SessionID = Guid.Empty;

            SessionModData data;
            using (var sessionMod = dmtSession.CreateImpl<SessionModImpl>(ImplBase<SessionModSvcContract>.UriPath))
            {
                dmtSession.SessionID = sessionMod.Login();
                sessionMod.SessionID = dmtSession.SessionID;
                data = sessionMod.GetSessionInfo();
            }

            ReadSessionData(dmtSession, data);
            return data;
        }

        /// <summary>
        /// Moves the server session to the company.
        /// </summary>
        internal static void SetCompany(DMTSession dmtSession, string company)
        {
            using (var sessionMod = dmtSession.CreateImpl<SessionModImpl>(ImplBase<SessionModSvcContract>.UriPath))
            {
                ReadSessionData(dmtSession, sessionMod.SetCompany(company));
            }
        }

        private static void ReadSessionData(DMTSession dmtSession, SessionModData data)
        {
            dmtSession.UserID = data.UserID;
            dmtSession.SessionCompany = data.CompanyID;
            dmtSession.SessionCompanyName = data.CompanyName;
            dmtSession.Companies = data.Companies.ToDictionary(c => c.CompanyID, c => c.Name);
        }

        /// <summary>
        /// Takes the session's licence as the server gave it at logon and the user's security
        /// manager flag, and checks the licence against today and the session's company.
        /// </summary>
        private static void ReadLicence(DMTSession dmtSession, SessionModData data)
        {
            if (data.LicenseTypeID == Guid.Empty)
            {
                throw new UnauthorizedAccessException(string.Format("User {0} holds no licence for DMT.", data.UserID));
            }

            if (data.LicenseExpiry.HasValue && data.LicenseExpiry.Value.Date < DateTime.Today)
            {
                throw new UnauthorizedAccessException(string.Format("The DMT licence expired on {0}.", data.LicenseExpiry.Value.ToShortDateString()));
            }

            dmtSession.DMTLicenseType = data.LicenseTypeID.ToString();
            dmtSession.LicenseExpiry = data.LicenseExpiry;
            dmtSession.RecordLimit = data.RecordLimit;
            dmtSession.LicensedCompanies = data.LicensedCompanies.ToList();
            dmtSession.HistoricalMode = data.LicensedModules.Contains(HistoricalModuleID);
            dmtSession.EnableImportOverrides = new List<ImportOverride>();

            if (!dmtSession.IsLicensedCompany(dmtSession.SessionCompany))
            {
                throw new UnauthorizedAccessException(string.Format("Company {0} is not licensed for DMT.", dmtSession.SessionCompany));
            }

            using (var dmt = dmtSession.CreateImpl<DMTImpl>(ImplBase<DMTSvcContract>.UriPath))
            {
                dmtSession.SecurityMgr = dmt.IsSecurityManager();
            }

            if (dmtSession.HistoricalMode)
            {
                HistoricalReflection.LoadAssembly(dmtSession.BrironixClientDirectory);
            }
        }
    }
}
