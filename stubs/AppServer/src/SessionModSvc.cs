// Stand-in for the application server (not available here): its session service. It logs on
// the users it was seeded with, by name and password or by an Azure AD token (the Azure AD
// stand-in tells whose it is), and keeps the sessions in memory. It holds no licence: a session
// gets only one a test handed its user in-process, so as shipped a claimed licence is refused and
// a logon that claims none gets a session without one.
using System;
using System.Linq;
using System.ServiceModel;

using AzureAD;
using Brironix.Hosting;
using Ice.Common;
using Ice.Contracts;
using Ice.Shared.Wcf;

namespace AppServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class SessionModSvc : ServiceBase, SessionModSvcContract
	{
		public SessionModSvc(ServerState state)
			: base(state)
		{
		}

		public Guid Login()
		{
			var call = this.Receive(nameof(Login));

			// The user name and password come with the channel's credentials; an Azure AD token
			// names its user in their place.
			var credential = WcfHelper.GetHeader<UserNameCredentialHeader>(UserNameCredentialHeader.HeaderName, UserNameCredentialHeader.HeaderNamespace);
			var token = WcfHelper.GetHeader<AzureADToken>(AzureADToken.HeaderName, AzureADToken.HeaderNamespace);
			ServerUser user;
			if (token != null)
			{
				string userID = SignInService.GetUserID(token.Token);
				if (userID == null || !this.State.Users.TryGetValue(userID, out user))
				{
					throw Fault(new UnauthorizedAccessException("The Azure AD token names no user of this server."));
				}
			}
			else if (credential == null || string.IsNullOrEmpty(credential.UserName)
				|| !this.State.Users.TryGetValue(credential.UserName, out user)
				|| !string.Equals(user.Password, credential.Password ?? string.Empty, StringComparison.Ordinal))
			{
				throw Fault(new UnauthorizedAccessException("Incorrect user name or password."));
			}

			// A claimed licence must be one the user was handed; without a claim the session gets the
			// user's first licence, or none.
			ServerLicense license = null;
			if (!string.IsNullOrEmpty(call.ClaimedLicense))
			{
				Guid claimed;
				if (!Guid.TryParse(call.ClaimedLicense, out claimed) || !user.Licenses.Contains(claimed) || !this.State.Licenses.TryGetValue(claimed, out license))
				{
					throw Fault(new LicenseAccessException(string.Format("No licence {0} is available for user {1}.", call.ClaimedLicense, user.UserID)));
				}
			}
			else
			{
				license = user.Licenses.Where(id => this.State.Licenses.ContainsKey(id)).Select(id => this.State.Licenses[id]).FirstOrDefault();
			}

			if (license != null && license.Expiry.HasValue && license.Expiry.Value.Date < DateTime.Today)
			{
				throw Fault(new LicenseAccessException(string.Format("The licence {0} expired on {1:d}.", license.LicenseTypeID, license.Expiry.Value)));
			}

			var session = new ServerSession
			{
				SessionID = Guid.NewGuid(),
				User = user,
				Company = user.Companies.FirstOrDefault(),
				License = license,
			};

			this.State.Sessions[session.SessionID] = session;
			this.ReturnContext();
			return session.SessionID;
		}

		public void Logout()
		{
			var call = this.Receive(nameof(Logout));
			this.GetSession(call);

			ServerSession removed;
			this.State.Sessions.TryRemove(call.SessionID, out removed);
			this.ReturnContext();
		}

		public SessionModData GetSessionInfo()
		{
			var call = this.Receive(nameof(GetSessionInfo));
			var session = this.GetSession(call);

			this.ReturnContext();
			return ToData(session);
		}

		public SessionModData SetCompany(string companyID)
		{
			var call = this.Receive(nameof(SetCompany));
			var session = this.GetSession(call);

			var company = session.User.Companies.FirstOrDefault(c => string.Equals(c.CompanyID, companyID, StringComparison.OrdinalIgnoreCase));
			if (company == null)
			{
				throw Fault(new UnauthorizedAccessException(string.Format("User {0} has no access to company {1}.", session.User.UserID, companyID)));
			}

			session.Company = company;
			this.ReturnContext();
			return ToData(session);
		}

		private static SessionModData ToData(ServerSession session)
		{
			var data = new SessionModData
			{
				SessionID = session.SessionID,
				UserID = session.User.UserID,
				UserName = session.User.Name,
				LanguageID = session.User.LanguageID,
				CompanyID = session.Company?.CompanyID,
				CompanyName = session.Company?.Name,
				PlantID = session.Company?.PlantID,
				PlantName = session.Company?.PlantName,
				Companies = session.User.Companies.Select(c => new SessionModCompany { CompanyID = c.CompanyID, Name = c.Name, PlantID = c.PlantID, PlantName = c.PlantName }).ToList(),
			};

			if (session.License != null)
			{
				data.LicenseTypeID = session.License.LicenseTypeID;
				data.LicenseExpiry = session.License.Expiry;
				data.RecordLimit = session.License.RecordLimit;
				data.EditionID = session.License.EditionID;
				data.LicensedCompanies = session.License.Companies.ToList();
				data.LicensedModules = session.License.Modules.ToList();
			}

			return data;
		}
	}
}
