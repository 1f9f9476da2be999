using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;

using Brironix.ServiceModel.Channels;

using Ice.Contracts;
using Ice.Lib;
using Ice.Proxy.Lib;
using Ice.Shared.Wcf.Channels;

namespace Ice.Core
{
	/// <summary>
	/// A client session with the application server. The server logs the user on, holds the
	/// session's company, site and licence, and answers the licence and module checks; the client
	/// keeps what it was told and the values the shell sets (language, workstation, employee, ...).
	/// </summary>
	public partial class Session : ISession, IDisposable
	{
		/// <summary>
		/// The kind of licence a session asks the server for.
		/// </summary>
		public enum LicenseType
		{
			Default,
			Named,
			Normal,
			TimeAndExpense,
			TimeEntry,
			CRM,
			CustomerRelationship,
			CSM,
			MES,
			Kinetic,
			ConvOnly,
		}

		/// <summary>
		/// What changed when SessionChanged is raised.
		/// </summary>
		public enum SessionChangedItem
		{
			UserLogon,
			SessionChange,
			Company,
			Plant,
			Language,
			Workstation,
			Employee,
			Solution,
			SecurityToken,
		}

		public delegate void SessionChangedHandler(Session sender, SessionChangedItem changedItem);

		/// <summary>
		/// Raised by OnSessionChanged.
		/// </summary>
		public event SessionChangedHandler SessionChanged;

		/// <summary>
		/// Raised by OnSessionClosing; a handler sets Cancel to keep the session open.
		/// </summary>
		public event EventHandler<System.ComponentModel.CancelEventArgs> SessionClosing;

		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private SessionModData data;
		private string password;
		private bool disposed;

		/// <summary>
		/// Logs userID on to the application server at appServer with the licence kind asked.
		/// The server refuses an unknown user, a wrong password or a licence the user does not hold.
		/// </summary>
		public Session(string userID, string password, string appServer, LicenseType licenseType)
		{
			this.AppServer = appServer;
			this.License = licenseType;
			this.LogOn(userID, password);
		}

		private Session(Session source, LicenseType licenseType)
		{
			this.AppServer = source.AppServer;
			this.License = licenseType;
			this.LanguageID = source.LanguageID;
			this.WorkstationID = source.WorkstationID;
			this.EmployeeID = source.EmployeeID;
			this.LaunchType = source.LaunchType;
			this.LogOn(source.UserID, source.password);
		}

		/// <summary>
		/// The name of the binding the session's proxies use (the sysconfig's EndpointBinding).
		/// </summary>
		public static string BindingName
		{
			get { return AppSettingsHandler.GetValue("EndpointBinding", Ice.Shared.Wcf.StandardBindings.BindingName.HttpsOffloadBinaryUserNameChannel); }
		}

		public string AppServer { get; private set; }

		public Guid SessionID { get; private set; }

		public LicenseType License { get; private set; }

		public string UserID { get { return this.data.UserID; } }

		public string UserName { get { return this.data.UserName; } }

		public string CompanyName { get { return this.data.CompanyName; } }

		public string PlantName { get { return this.data.PlantName; } }

		/// <summary>
		/// The session's company. Setting it makes the server change the session's company (one
		/// of the user's companies; the server refuses others) and reads back its site.
		/// </summary>
		public string CompanyID
		{
			get { return this.data.CompanyID; }
			set
			{
				if (string.Equals(value, this.data.CompanyID, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				using (var impl = this.CreateSessionImpl())
				{
					this.data = impl.SetCompany(value);
				}
			}
		}

		/// <summary>
		/// The session's site; it must be a site of the current company.
		/// </summary>
		public string PlantID
		{
			get { return this.data.PlantID; }
			set
			{
				if (string.IsNullOrEmpty(value) || string.Equals(value, this.data.PlantID, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				var company = this.data.Companies.FirstOrDefault(c => string.Equals(c.CompanyID, this.data.CompanyID, StringComparison.OrdinalIgnoreCase));
				if (company == null || !string.Equals(company.PlantID, value, StringComparison.OrdinalIgnoreCase))
				{
					throw new UnauthorizedAccessException(string.Format("Site {0} is not a site of company {1}.", value, this.data.CompanyID));
				}

				this.data.PlantID = company.PlantID;
				this.data.PlantName = company.PlantName;
			}
		}

		/// <summary>
		/// The companies the server lets the user work in.
		/// </summary>
		public IList<SessionModCompany> Companies { get { return this.data.Companies; } }

		public string LanguageID { get; set; }

		public string WorkstationID { get; set; }

		public string EmployeeID { get; set; }

		public string SolutionID { get; set; }

		public string TenantID { get; set; }

		public string ExternalIdentity { get; set; }

		public Ice.Lib.LaunchType LaunchType { get; set; }

		public bool ConversionsPending { get; set; }

		public bool DesignMode { get; set; }

		public bool MobileConnect { get; set; }

		public string LanguageVersion { get; set; }

		public string ProductName { get; set; } = "Lormevex";

		public string ProductCode { get; set; } = "ERP";

		/// <summary>
		/// The menu rows the session has read, kept for the session's menus; null until read.
		/// </summary>
		public Ice.BO.MenuDataSet MenuData { get; set; }

		/// <summary>
		/// The edition of the licence the server gave the session.
		/// </summary>
		public Guid EditionID { get { return this.data.EditionID; } }

		/// <summary>
		/// The licence type id the server gave the session; Guid.Empty for none.
		/// </summary>
		public Guid LicenseTypeID { get { return this.data.LicenseTypeID; } }

		/// <summary>
		/// Customizing needs a licence from the server.
		/// </summary>
		public bool CanCustomize { get { return this.data.LicenseTypeID != Guid.Empty; } }

		/// <summary>
		/// Translating needs a licence from the server.
		/// </summary>
		public bool CanTranslate { get { return this.data.LicenseTypeID != Guid.Empty; } }

		/// <summary>
		/// A global security manager is a user the licence covers in every company.
		/// </summary>
		public bool GlobalSecurityManager { get { return this.data.LicensedModules.Contains(Ice.License.LicensableModules.GlobalUsers); } }

		/// <summary>
		/// The credentials the session's proxies send.
		/// </summary>
		public ClientCredentials ClientCredentials
		{
			get { return ImplFactoryHelper.GetCredentials(BindingName, this.UserID, this.password, false); }
		}

		/// <summary>
		/// A value the client keeps with the session; null when none is kept under key.
		/// </summary>
		public object this[string key]
		{
			get
			{
				object value;
				return this.values.TryGetValue(key, out value) ? value : null;
			}

			set
			{
				this.values[key] = value;
			}
		}

		public bool ContainsKey(string key)
		{
			return this.values.ContainsKey(key);
		}

		public bool Remove(string key)
		{
			return this.values.Remove(key);
		}

		/// <summary>
		/// True only when the server named the module among the session licence's modules.
		/// </summary>
		public bool ModuleLicensed(Guid moduleID)
		{
			return this.data.LicensedModules.Contains(moduleID);
		}

		/// <summary>
		/// A new session of the same user on the same server, with licenseType, in companyID/plantID.
		/// </summary>
		public Session Clone(LicenseType licenseType, string companyID, string plantID)
		{
			var session = new Session(this, licenseType);
			session.CompanyID = companyID;
			session.PlantID = plantID;
			return session;
		}

		/// <summary>
		/// Logs another user on in place of the session's user (same licence kind).
		/// </summary>
		public void SetUser(string userID, string password, bool keepCompany, bool useToken, object owner)
		{
			string company = this.CompanyID;
			var oldSessionID = this.SessionID;
			var oldUserID = this.UserID;
			var oldPassword = this.password;

			// The new user is logged on first, so a refused logon leaves the session as it was.
			this.LogOn(userID, password);
			using (var impl = this.CreateSessionImpl(oldSessionID, oldUserID, oldPassword, Guid.Empty))
			{
				impl.Logout();
			}

			if (keepCompany && this.data.Companies.Any(c => string.Equals(c.CompanyID, company, StringComparison.OrdinalIgnoreCase)))
			{
				this.CompanyID = company;
			}
		}

		/// <summary>
		/// The server changed the user's password: the session's proxies send the new one.
		/// </summary>
		internal void PasswordChanged(string newPassword)
		{
			this.password = newPassword;
		}

		/// <summary>
		/// The access token of the session; sessions logged on with a user name and password have none.
		/// </summary>
		public object GetAccessTokenInfo(bool refresh)
		{
			return null;
		}

		public void OnSessionChanged(SessionChangedItem changedItem)
		{
			this.SessionChanged?.Invoke(this, changedItem);
		}

		/// <summary>
		/// Asks the SessionClosing handlers; true when one of them cancels the closing.
		/// </summary>
		public bool OnSessionClosing()
		{
			var e = new System.ComponentModel.CancelEventArgs();
			this.SessionClosing?.Invoke(this, e);
			return e.Cancel;
		}

		/// <summary>
		/// A proxy of contract TImpl for this session: its server, binding, user, session and licence.
		/// </summary>
		public TImpl CreateImpl<TImpl>(string uriPath) where TImpl : ImplBase
		{
			return ImplFactory.CreateImpl<TImpl>(uriPath, this.AppServer, null, BindingName, this.SessionID, this.UserID, this.password, 0, false, null, this.data == null ? Guid.Empty : this.data.LicenseTypeID);
		}

		public void Dispose()
		{
			if (this.disposed)
			{
				return;
			}

			this.disposed = true;
			try
			{
				this.LogOff();
			}
			catch (Exception ex) when (!(ex is OutOfMemoryException))
			{
				// the server may already be gone; the session ends either way
			}
		}

		private void LogOn(string userID, string password)
		{
			using (var impl = this.CreateSessionImpl(Guid.Empty, userID, password, ClaimedLicense(this.License)))
			{
				this.SessionID = impl.Login();
			}

			this.password = password;
			this.data = new SessionModData { UserID = userID };
			using (var impl = this.CreateSessionImpl())
			{
				this.data = impl.GetSessionInfo();
			}

			if (string.IsNullOrEmpty(this.LanguageID))
			{
				this.LanguageID = this.data.LanguageID;
			}
		}

		private void LogOff()
		{
			if (this.SessionID == Guid.Empty)
			{
				return;
			}

			using (var impl = this.CreateSessionImpl())
			{
				impl.Logout();
			}

			this.SessionID = Guid.Empty;
		}

		private SessionModImpl CreateSessionImpl()
		{
			return this.CreateSessionImpl(this.SessionID, this.UserID, this.password, Guid.Empty);
		}

		private SessionModImpl CreateSessionImpl(Guid sessionID, string userID, string password, Guid license)
		{
			return ImplFactory.CreateImpl<SessionModImpl>(ImplBase<SessionModSvcContract>.UriPath, this.AppServer, null, BindingName, sessionID, userID, password, 0, false, null, license);
		}

		/// <summary>
		/// The licence a logon claims for a licence kind: the conversion-only kind asks for data
		/// administration, the others for a default user; the server decides whether the user has it.
		/// </summary>
		private static Guid ClaimedLicense(LicenseType licenseType)
		{
			return licenseType == LicenseType.ConvOnly ? Ice.License.SessionTypes.DataAdministration : Ice.License.LicensableUserCounts.DefaultUser;
		}
	}
}
