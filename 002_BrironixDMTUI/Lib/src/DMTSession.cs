using System;
using System.Collections.Generic;
using System.Linq;
using Brironix.ServiceModel.Channels;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// The DMT's connection to the application server: the program's own details (set by the
    /// program before logon), the server session (set by Authenticator.Logon) and the DMT licence
    /// as the server gave it.
    /// </summary>
    public class DMTSession
    {
        private const int OperationTimeoutSeconds = 300;

        public DMTSession()
        {
            this.LicensedCompanies = new List<string>();
            this.EnableImportOverrides = new List<ImportOverride>();
            this.Companies = new Dictionary<string, string>();
        }

        #region Program

        /// <summary>
        /// The client folder: the program, its import libraries and the Config folder with the
        /// .sysconfig files.
        /// </summary>
        public string BrironixClientDirectory { get; set; }

        public string ProductName { get; set; }

        public string DMTVersion { get; set; }

        public int HotFix { get; set; }

        /// <summary>
        /// The binding name of the environment's .sysconfig file.
        /// </summary>
        public string EndpointBinding { get; set; }

        #endregion

        #region Server session

        /// <summary>
        /// The application server URL of the logged on environment.
        /// </summary>
        public string Appserver { get; internal set; }

        public string EnvironmentName { get; internal set; }

        public Guid SessionID { get; internal set; }

        public string UserID { get; internal set; }

        internal string Password { get; set; }

        internal string DnsIdentity { get; set; }

        internal bool ValidateWcfCertificate { get; set; }

        internal Func<bool, string> GetAccessTokenFunc { get; set; }

        public string SessionCompany { get; internal set; }

        public string SessionCompanyName { get; internal set; }

        /// <summary>
        /// The companies the user may work in, id to name, as the server gave them at logon.
        /// </summary>
        internal IDictionary<string, string> Companies { get; set; }

        /// <summary>
        /// The user is a security manager: no import is hidden from him.
        /// </summary>
        public bool SecurityMgr { get; internal set; }

        #endregion

        #region Licence

        public string DMTLicenseType { get; internal set; }

        /// <summary>
        /// Null for a licence that does not expire.
        /// </summary>
        public DateTime? LicenseExpiry { get; internal set; }

        /// <summary>
        /// The records one import may process; zero for no limit.
        /// </summary>
        public int RecordLimit { get; internal set; }

        public IList<string> LicensedCompanies { get; internal set; }

        /// <summary>
        /// Historical imports are licensed.
        /// </summary>
        public bool HistoricalMode { get; internal set; }

        public IList<ImportOverride> EnableImportOverrides { get; internal set; }

        #endregion

        /// <summary>
        /// The user's companies that the DMT licence covers, id to name.
        /// </summary>
        public IDictionary<string, string> GetAvailableCompanies()
        {
            return this.Companies
                .Where(c => this.IsLicensedCompany(c.Key))
                .ToDictionary(c => c.Key, c => c.Value);
        }

        /// <summary>
        /// Moves the server session to another of the user's licensed companies.
        /// </summary>
        public void ChangeCompany(string company, string companyName)
        {
            if (!this.IsLicensedCompany(company))
            {
                throw new InvalidOperationException(string.Format("Company {0} is not licensed for DMT.", company));
            }

            Authenticator.SetCompany(this, company);

            this.SessionCompany = company;
            this.SessionCompanyName = companyName;
        }

        internal bool IsLicensedCompany(string company)
        {
            return this.LicensedCompanies.Any(c => string.Equals(c, company, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A client of the given application server service in this session.
        /// </summary>
        internal TImpl CreateImpl<TImpl>(string uriPath)
            where TImpl : ImplBase
        {
            return ImplFactory.CreateImpl<TImpl>(uriPath, this.Appserver, null, this.EndpointBinding, this.SessionID, this.UserID, this.Password, OperationTimeoutSeconds, this.ValidateWcfCertificate, this.DnsIdentity, Guid.Empty, true, null, null, this.GetAccessTokenFunc);
        }
    }
}
