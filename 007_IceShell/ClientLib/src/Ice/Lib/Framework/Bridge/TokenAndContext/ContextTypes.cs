using System;

using Ice.Core;

namespace Ice.Lib.Framework.Bridge.TokenAndContext
{
	/// <summary>
	/// The session values web pages see and are told about when they change.
	/// </summary>
	public enum ContextItemType
	{
		AppServerContext,
		CompanyContext,
		PlantContext,
		PlantContext_Description,
		LanguageContext,
		WorkstationContext,
		WorkstationContext_Description,
		EmployeeContext,
		SolutionContext,
	}

	/// <summary>
	/// One session value that changed, and its new value.
	/// </summary>
	public class ContextItem
	{
		public ContextItemType ItemChanged { get; set; }

		public string NewValue { get; set; }
	}

	/// <summary>
	/// The message sent to the web pages of a session when session values changed.
	/// </summary>
	public class ContextItemsChanged
	{
		public ContextItem[] items { get; set; }
	}

	/// <summary>
	/// The session values a web page starts with.
	/// </summary>
	public interface IContextData
	{
		string appServer { get; }

		string company { get; }

		string companyName { get; }

		string languageId { get; }

		string site { get; }

		string siteName { get; }

		string systemCode { get; }

		string userEmail { get; }

		string user { get; }

		string userName { get; }

		string workstation { get; }

		string workstationDescription { get; }

		string solutionID { get; }

		string employeeId { get; }
	}

	public interface IContextProvider
	{
		IContextData GetInitialContext();
	}

	/// <summary>
	/// The session values of a session, read when asked.
	/// </summary>
	public class SessionContextProvider : IContextProvider
	{
		private readonly Session session;

		public SessionContextProvider(Session session)
		{
			this.session = session;
		}

		public IContextData GetInitialContext()
		{
			return new SessionContextData(this.session);
		}

		private class SessionContextData : IContextData
		{
			private readonly Session session;

			public SessionContextData(Session session)
			{
				this.session = session;
			}

			public string appServer => this.session.AppServer;

			public string company => this.session.CompanyID;

			public string companyName => this.session.CompanyName;

			public string languageId => this.session.LanguageID;

			public string site => this.session.PlantID;

			public string siteName => this.session.PlantName;

			public string systemCode => this.session.ProductCode;

			public string userEmail => string.Empty;

			public string user => this.session.UserID;

			public string userName => this.session.UserName;

			public string workstation => this.session.WorkstationID;

			public string workstationDescription => string.Empty;

			public string solutionID => this.session.SolutionID;

			public string employeeId => this.session.EmployeeID;
		}
	}

	/// <summary>
	/// The company and site a session works in, with the company's data discovery address.
	/// </summary>
	public class CompanyContextData
	{
		public CompanyContextData(Session session)
		{
			this.CompanyID = session.CompanyID;
			this.PlantID = session.PlantID;
			this.EddUrl = AppSettingsHandler.GetValue("EddUrl", string.Empty);
		}

		public string CompanyID { get; }

		public string PlantID { get; }

		public string EddUrl { get; }
	}

	/// <summary>
	/// How the client authenticates its web pages.
	/// </summary>
	public enum AuthenticationMethod
	{
		Basic,
		Windows,
		Token,
	}

	/// <summary>
	/// The authentication the client uses for web pages: from the sysconfig's authentication mode.
	/// </summary>
	public static class TokenProvider
	{
		public static AuthenticationMethod GetAuthenticationMethod()
		{
			string mode = AppSettingsHandler.AuthenticationMode;
			if (Ice.Security.Authentication.IsWindows(mode))
			{
				return AuthenticationMethod.Windows;
			}

			return mode.IndexOf("token", StringComparison.OrdinalIgnoreCase) >= 0 || mode.IndexOf("Azure", StringComparison.OrdinalIgnoreCase) >= 0
				? AuthenticationMethod.Token
				: AuthenticationMethod.Basic;
		}
	}
}
