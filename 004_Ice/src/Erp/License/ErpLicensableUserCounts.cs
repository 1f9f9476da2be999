/*
 * Registers the licensable session types through SessionTypes.AddLicense, one call per field in
 * declaration order. Each returned Guid is kept in a readonly field named after its session type.
 */
using System;
using Ice.License;
namespace Erp.License
{ 
	/// <summary>
	/// Defines static Guids for the licensable session types
	/// </summary>
	public class ErpLicensableUserCounts : LicensableUserCounts
	{
		/// <summary>
		/// As with the modules, each name string matches its field name. With no static
		/// constructor, these calls run no later than the first read of one of these fields.
		/// </summary>
		public static readonly Guid DataCollection   = SessionTypes.AddLicense("DataCollection",   "00000003-B8EB-40C4-8897-248CB30C5D47");
		public static readonly Guid SupplierConnect  = SessionTypes.AddLicense("SupplierConnect",  "00000003-EA5C-43E4-A1C6-26F7C7DBA2BE");
		public static readonly Guid SalesConnect     = SessionTypes.AddLicense("SalesConnect",     "00000003-4344-4D20-8650-75C0E7EB64D7");
		public static readonly Guid CustomerConnect  = SessionTypes.AddLicense("CustomerConnect",  "00000003-3278-47FF-BD7A-9E1BAE66B088");
		public static readonly Guid CRM              = SessionTypes.AddLicense("CRM",              "00000003-15F2-4059-8C79-11849198F488");
		public static readonly Guid TimeExpense      = SessionTypes.AddLicense("TimeExpense",      "00000003-F415-4768-82EA-0AF7327B1AC4");
		public static readonly Guid MobileWarehouse  = SessionTypes.AddLicense("MobileWarehouse",  "00000003-00FA-83A7-DE24-FE46B9E0B8B4");
	}
}
