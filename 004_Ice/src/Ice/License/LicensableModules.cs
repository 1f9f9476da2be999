/*
 * Records every licensable module name with its Guid identifier in one static dictionary shared by
 * this class and all derived lists. Each public field is set by AddLicense, which stores the name
 * and returns the Guid, so the field and the dictionary entry come from one call. Constructing any
 * instance forces the static initialiser of its concrete type, so that type's fields have been
 * registered before ModuleList is read. A name is stored once: its first registration wins.
 */
namespace Ice.License
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// The licensable framework modules and their identifiers; derived lists (such as
	/// Erp.License.ErpLicensableModules) add their own modules through AddLicense. The list only
	/// names modules: whether a module is licensed is decided by the licence the server sends.
	/// </summary>
	public class LicensableModules
	{
		/// <summary>
		/// Module name to identifier, for this class and every derived list whose fields have been
		/// initialised.
		/// </summary>
		private static readonly Dictionary<string, Guid> moduleList = new Dictionary<string, Guid>();

		/// <summary>
		/// Static fields initialise in textual order, so moduleList must stay declared above these
		/// fields; otherwise AddLicense would lock and add to a null dictionary and the type
		/// initialiser would throw.
		/// </summary>
		public static readonly Guid AttachmentsForSharePoint                = AddLicense("AttachmentsForSharePoint",               "00000001-5ADE-45CE-B0D8-A6FA79C36C20");
		public static readonly Guid BrironixCollaborate                     = AddLicense("BrironixCollaborate",                    "00000001-C895-4FE6-A4E9-1CD182AAE246");
		public static readonly Guid BrironixElectronicReports               = AddLicense("BrironixElectronicReports",              "00000001-72B5-472C-872E-AE79665555F1");
		public static readonly Guid BrironixEverywhereFramework             = AddLicense("BrironixEverywhereFramework",            "00000001-A9AB-4866-A0E2-34F10062C04D");
		public static readonly Guid BrironixIoTConnector                    = AddLicense("BrironixIoTConnector",                   "00000001-3FBD-40E4-B7C6-CC47BF446883");
		public static readonly Guid BusinessProcessManagement               = AddLicense("BusinessProcessManagement",              "00000001-9CEA-4BEA-B64C-4665B22B073F");
		public static readonly Guid ConsolidatedPayment                     = AddLicense("ConsolidatedPayment",                    "00000001-04A5-416B-BB34-82DAD83CAFFB");
		public static readonly Guid ConsolidatedPurchasing                  = AddLicense("ConsolidatedPurchasing",                 "00000001-A5F7-45A1-842C-0FCF135FE2FF");
		public static readonly Guid DataManagementTool                      = AddLicense("DataManagementTool",                     "00000001-3389-4740-A6F5-5FFA8CC7C34F");
		public static readonly Guid DocumentManagement                      = AddLicense("DocumentManagement",                     "00000001-D84E-494F-B01A-26401E8B06D1");
		public static readonly Guid EnterpriseSearchPremium                 = AddLicense("EnterpriseSearchPremium",                "00000001-497E-4477-B962-597691E3AFA1");
		public static readonly Guid ExecutiveDashboard                      = AddLicense("ExecutiveDashboard",                     "00000001-2737-4EE4-8748-61109187A97D");
		public static readonly Guid GlobalUsers                             = AddLicense("GlobalUsers",                            "00000001-20D4-45A5-B273-375AFC3B813E");
		public static readonly Guid ICESDK                                  = AddLicense("ICESDK",                                 "00000001-776A-4E66-B742-416F0D432A7A");
		public static readonly Guid MultiSiteGLJournals                     = AddLicense("MultiSiteGLJournals",                    "00000001-602B-4B23-A8DC-0BB3B6B3333F");
		public static readonly Guid MultiSiteManagement                     = AddLicense("MultiSiteManagement",                    "00000001-9EDA-48D5-B88F-537444BE6E56");
		public static readonly Guid MultiSitePublish                        = AddLicense("MultiSitePublish",                       "00000001-B043-4D4B-ADB0-AF1F002175A2");
		public static readonly Guid MultiTenant                             = AddLicense("MultiTenant",                            "00000001-23CF-475D-9CFE-EEC0ED1FF052");
		public static readonly Guid Productization                          = AddLicense("Productization",                         "00000001-2B8E-47D7-B37F-F02E8F87E1AF");
		public static readonly Guid SU                                      = AddLicense("SU",                                     "00000001-EF86-4C25-97A7-9B933F2D1C23");
		public static readonly Guid UD                                      = AddLicense("UD",                                     "00000001-2EEE-4E4D-B7AB-7E203DE03997");
		public static readonly Guid VB                                      = AddLicense("VB",                                     "00000001-ACF9-411C-B6F4-C17ED2E0E0A1");
		public static readonly Guid VerticalizationCreator                  = AddLicense("VerticalizationCreator",                 "00000001-B374-4E4C-BCEB-8CD35D85349A");
		public static readonly Guid XA                                      = AddLicense("XA",                                     "00000001-AB78-4846-895C-6111F6F4F8A5");

		/// <summary>
		/// Creating a list runs the static initialiser of its concrete type, so the modules that
		/// type adds are in ModuleList once the instance exists.
		/// </summary>
		public LicensableModules()
		{
			// A type's class constructor runs at most once, so calling this for every new instance
			// adds nothing after the first; for a derived type it registers that type's own
			// AddLicense fields.
			RuntimeHelpers.RunClassConstructor(this.GetType().TypeHandle);
		}

		/// <summary> Module name to identifier. </summary>
		public Dictionary<string, Guid> ModuleList
		{
			// The getter hands out the static dictionary itself, so every instance, of any derived
			// type, sees the same entries.
			get { return moduleList; }
		}

		/// <exception cref="FormatException">id is not a valid Guid string.</exception>
		protected internal static Guid AddLicense(string name, string id)
		{
			// Parses the string and defers to the Guid overload, so both overloads share the
			// locking and the first-one-wins rule.
			return AddLicense(name, new Guid(id));
		}

		protected internal static Guid AddLicense(string name, Guid guid)
		{
			// Static initialisers of different derived types can run on different threads, and
			// Dictionary does not support concurrent writes, so every add happens under this lock.
			lock (moduleList)
			{
				// The default comparer is case-sensitive, so "UD" and "ud" would be two entries.
				// For a repeated name, such as a derived list calling AddLicense("UD", otherGuid),
				// the dictionary keeps the earlier Guid.
				if (!moduleList.ContainsKey(name))
				{
					moduleList.Add(name, guid);
				}
			}

			// Returns the argument, not the stored value, so after a duplicate name the calling
			// field can hold a Guid that differs from the one in ModuleList.
			return guid;
		}
	}
}
