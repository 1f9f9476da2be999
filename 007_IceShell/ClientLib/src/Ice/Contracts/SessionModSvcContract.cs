using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

using Ice.Common;

namespace Ice.Contracts
{
	/// <summary>
	/// The application server's session service: log on, read the session, change company, log off.
	/// The user is the one the channel's credentials name; the session is the one the SessionInfo
	/// header names.
	/// </summary>
	[ServiceContract(Namespace = "urn:ice:contracts:SessionMod")]
	public interface SessionModSvcContract
	{
		/// <summary>
		/// Logs the channel's user on and returns the new session's id. The licence the
		/// License header claims is checked against the user's licences.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		Guid Login();

		/// <summary>
		/// Ends the session.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void Logout();

		/// <summary>
		/// Returns the session's user, company, companies and licence.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		SessionModData GetSessionInfo();

		/// <summary>
		/// Makes companyID the session's company (one of the user's companies) and returns the
		/// session as it is then.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		SessionModData SetCompany(string companyID);
	}

	/// <summary>
	/// The state of a session as the server holds it.
	/// </summary>
	[DataContract(Namespace = "urn:ice:contracts:SessionMod")]
	public class SessionModData
	{
		[DataMember]
		public Guid SessionID { get; set; }

		[DataMember]
		public string UserID { get; set; }

		[DataMember]
		public string UserName { get; set; }

		[DataMember]
		public string CompanyID { get; set; }

		[DataMember]
		public string CompanyName { get; set; }

		[DataMember]
		public string PlantID { get; set; }

		[DataMember]
		public string PlantName { get; set; }

		[DataMember]
		public string LanguageID { get; set; }

		[DataMember]
		public List<SessionModCompany> Companies { get; set; } = new List<SessionModCompany>();

		/// <summary>
		/// The licence type the session holds; Guid.Empty when the server gave it none.
		/// </summary>
		[DataMember]
		public Guid LicenseTypeID { get; set; }

		/// <summary>
		/// When the licence ends; null for a licence without end.
		/// </summary>
		[DataMember]
		public DateTime? LicenseExpiry { get; set; }

		/// <summary>
		/// The most records an import may hold; 0 for no limit.
		/// </summary>
		[DataMember]
		public int RecordLimit { get; set; }

		/// <summary>
		/// The companies the licence covers.
		/// </summary>
		[DataMember]
		public List<string> LicensedCompanies { get; set; } = new List<string>();

		/// <summary>
		/// The ids of the licensed modules.
		/// </summary>
		[DataMember]
		public List<Guid> LicensedModules { get; set; } = new List<Guid>();

		[DataMember]
		public Guid EditionID { get; set; }
	}

	/// <summary>
	/// A company a user may work in, with its sites (plants).
	/// </summary>
	[DataContract(Namespace = "urn:ice:contracts:SessionMod")]
	public class SessionModCompany
	{
		[DataMember]
		public string CompanyID { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string PlantID { get; set; }

		[DataMember]
		public string PlantName { get; set; }
	}
}
