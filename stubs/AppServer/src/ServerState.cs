// Stand-in for the application server (not available here): the state the server keeps in
// memory — the users it was seeded with, the licences a test hands it in-process (the seed file
// carries none, so as shipped it grants none), the open sessions, the values sent to
// the generic call service and a record of the calls received with their headers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AppServer
{
	public class ServerState
	{
		public ServerState(IEnumerable<ServerLicense> licenses, IEnumerable<ServerUser> users)
		{
			this.Licenses = licenses.ToDictionary(l => l.LicenseTypeID);
			this.Users = users.ToDictionary(u => u.UserID, StringComparer.OrdinalIgnoreCase);
		}

		public IDictionary<Guid, ServerLicense> Licenses { get; }

		public IDictionary<string, ServerUser> Users { get; }

		public ConcurrentDictionary<Guid, ServerSession> Sessions { get; } = new ConcurrentDictionary<Guid, ServerSession>();

		public ConcurrentDictionary<string, string> Values { get; } = new ConcurrentDictionary<string, string>();

		public ConcurrentQueue<ReceivedCall> Calls { get; } = new ConcurrentQueue<ReceivedCall>();

		/// <summary>
		/// Reads the seed file: &lt;appServer&gt;&lt;users&gt;&lt;user id name password language&gt;&lt;company id name plant plantName/&gt;...
		/// The users it reads hold no licence.
		/// </summary>
		public static ServerState Load(string seedFile)
		{
			var root = XDocument.Load(seedFile).Root;

			var users = root.Elements("users").Elements("user").Select(u => new ServerUser
			{
				UserID = (string)u.Attribute("id"),
				Name = (string)u.Attribute("name"),
				Password = (string)u.Attribute("password") ?? string.Empty,
				LanguageID = (string)u.Attribute("language"),
				Companies = u.Elements("company").Select(c => new ServerCompany
				{
					CompanyID = (string)c.Attribute("id"),
					Name = (string)c.Attribute("name"),
					PlantID = (string)c.Attribute("plant"),
					PlantName = (string)c.Attribute("plantName"),
				}).ToList(),
			}).ToList();

			return new ServerState(Enumerable.Empty<ServerLicense>(), users);
		}
	}

	public class ServerLicense
	{
		public Guid LicenseTypeID { get; set; }

		public DateTime? Expiry { get; set; }

		public int RecordLimit { get; set; }

		public Guid EditionID { get; set; }

		public List<string> Companies { get; set; } = new List<string>();

		public List<Guid> Modules { get; set; } = new List<Guid>();
	}

	public class ServerUser
	{
		public string UserID { get; set; }

		public string Name { get; set; }

		public string Password { get; set; }

		public string LanguageID { get; set; }

		/// <summary>
		/// The licences handed to the user in-process (by a test's own call); none from the seed file.
		/// </summary>
		public List<Guid> Licenses { get; set; } = new List<Guid>();

		public List<ServerCompany> Companies { get; set; } = new List<ServerCompany>();
	}

	public class ServerCompany
	{
		public string CompanyID { get; set; }

		public string Name { get; set; }

		public string PlantID { get; set; }

		public string PlantName { get; set; }
	}

	public class ServerSession
	{
		public Guid SessionID { get; set; }

		public ServerUser User { get; set; }

		public ServerCompany Company { get; set; }

		/// <summary>
		/// The licence the session holds, or null when the user was given none.
		/// </summary>
		public ServerLicense License { get; set; }
	}

	/// <summary>
	/// One call as the server received it.
	/// </summary>
	public class ReceivedCall
	{
		public string Operation { get; set; }

		public Guid SessionID { get; set; }

		public string ClaimedLicense { get; set; }

		public Guid CorrelationId { get; set; }

		public string CommunicationType { get; set; }

		/// <summary>
		/// Character01 of the first BpmData row of the call context sent, or null when no context was sent.
		/// </summary>
		public string BpmCharacter01 { get; set; }
	}
}
