/*
 * Registers a fixed set of licensable modules and keeps, for each one, the Guid that the inherited
 * static AddLicense returns for its name and identifier string. All of the work happens in the
 * static field initialisers. There is one AddLicense call per field, and the calls run top to
 * bottom. One field is an obsolete alias. It copies another field's value and makes no call of its
 * own, so it depends on that field being declared first. The class declares no methods, properties
 * or constructors, only these fields.
 */
using System;
using Ice.License;
namespace Erp.License
{
	/// <summary>
	/// Defines static Guids for the licensable modules
	/// </summary>
	public class ErpLicensableModules : LicensableModules
	{
		/// <summary>
		/// Every field here is assigned once, in declaration order, when the type is initialised,
		/// and the name and identifier are handed to AddLicense at that moment. The class has no
		/// static constructor, so that initialisation is only certain to have run by the time one
		/// of its fields is first read or an instance is created (the LicensableModules
		/// constructor runs it), which is when ModuleList holds these modules.
		/// </summary>
		public static readonly Guid AccountsPayable                         = AddLicense("AccountsPayable",                         "00000003-57A3-4A49-81F5-1D2E33C385A2");
		/// <summary>
		/// Each field holds exactly what AddLicense returned for its pair of arguments. Because the
		/// field is readonly, it can't be reassigned once type initialisation is over. Because Guid
		/// is a struct, every read gives the caller its own copy of the value.
		/// </summary>
		public static readonly Guid AccountsReceivable                      = AddLicense("AccountsReceivable",                      "00000003-C671-4FDA-85F6-A26B558C7D3A");
		/// <summary>
		/// Every identifier string in this class, and in ErpLicensableUserCounts, starts with the
		/// same first group. Each is written in the 8-4-4-4-12 hexadecimal layout that Guid.Parse
		/// accepts, and new entries here follow that same layout.
		/// </summary>
		public static readonly Guid ADPPayrollIntegration                   = AddLicense("ADPPayrollIntegration",                   "00000003-D83A-75B1-8583-E04D96B0ADE3");
		/// <summary>
		/// In every entry the first argument repeats the field name character for character.
		/// Renaming a field changes only the C# symbol, while the string passed to AddLicense stays
		/// as written, so the two have to be edited together to stay matched as they are now.
		/// </summary>
		public static readonly Guid AdvancedAllocations                     = AddLicense("AdvancedAllocations",                     "00000003-01D5-4AF0-BCA0-658B1BB5B73C");
		/// <summary>
		/// AdvancedConfigurator and Configurator, further down, are separate registrations with
		/// different identifiers. Nothing in this class links one to the other.
		/// </summary>
		public static readonly Guid AdvancedConfigurator                    = AddLicense("AdvancedConfigurator",                    "00000003-DD02-0018-133E-B24383DD9181");
		public static readonly Guid AdvancedCostManagement                  = AddLicense("AdvancedCostManagement",                  "00000003-39D2-4C86-8032-6EF0F7EE9B8E");
		public static readonly Guid AdvancedEstimatingAndPricing            = AddLicense("AdvancedEstimatingAndPricing",            "00000003-C7FE-4219-AF5C-D8E47DA1D9CF");
		/// <summary>
		/// C# doesn't allow Guid as a const, so these are static readonly fields filled in at run
		/// time rather than compile-time constants. For that reason they can't be used as constant
		/// case labels in a switch statement.
		/// </summary>
		public static readonly Guid AdvancedInventoryManagement             = AddLicense("AdvancedInventoryManagement",             "00000003-CD63-46AF-B7D5-8F5148A6AC60");
		public static readonly Guid AdvancedMaterialManagement              = AddLicense("AdvancedMaterialManagement",              "00000003-8E85-4294-A2A9-15F46F17C309");
		public static readonly Guid AdvancedPackageControl                  = AddLicense("AdvancedPackageControl",                  "00000003-F724-08AC-E57A-4B449631A99E");
		public static readonly Guid AdvancedPlanningAndScheduling           = AddLicense("AdvancedPlanningAndScheduling",           "00000003-7233-44DC-AC81-CB3CDD9439BE");
		public static readonly Guid AdvancedProduction                      = AddLicense("AdvancedProduction",                      "00000003-7110-4A5A-B6DE-D9779472EC8E");
		public static readonly Guid AdvancedPurchasing                      = AddLicense("AdvancedPurchasing",                      "00000003-141A-4AD4-8553-22293AC887CA");
		public static readonly Guid AdvancedUnitOfMeasure                   = AddLicense("AdvancedUnitOfMeasure",                   "00000003-5FB9-3556-AA27-06488D902E91");
		/// <summary>
		/// If any AddLicense call throws, the whole type initialiser fails. The runtime then raises
		/// TypeInitializationException on that access and on every later attempt to use the class.
		/// From then on, every field stays unreadable for the life of the application domain,
		/// including fields that had already been assigned.
		/// </summary>
		public static readonly Guid APMICRChecks                            = AddLicense("APMICRChecks",                            "00000003-3264-AEBC-6BF8-A14D884BF5B6");
		public static readonly Guid APPositivePay                           = AddLicense("APPositivePay",                           "00000003-E52F-F443-A84A-D64CBD5F51B5");
		/// <summary>
		/// Names keep the casing of their field, so short upper-case parts such as AP, AR and MICR
		/// appear in the string exactly as in the symbol. C# symbols are case-sensitive, and these
		/// strings are passed on unchanged.
		/// </summary>
		public static readonly Guid ARLockbox                               = AddLicense("ARLockbox",                               "00000003-1B23-88BA-0C39-AB4BA5BBA9E7");
		public static readonly Guid AssetManagement                         = AddLicense("AssetManagement",                         "00000003-32FD-4961-ACC9-1D9D71C23D2A");
		public static readonly Guid AutoLabelPrintControl                   = AddLicense("AutoLabelPrintControl",                   "00000003-27D3-43EC-A92F-11824E6F596A");
		/// <summary>
		/// Long names like this one are passed through whole. Nothing in this class shortens or
		/// reformats the first argument before the call.
		/// </summary>
		public static readonly Guid AvalaraSalesTaxForGenericImportProcess  = AddLicense("AvalaraSalesTaxForGenericImportProcess",  "00000003-09F9-4D98-97E9-12A0CEB80884");
		public static readonly Guid CaseManagement                          = AddLicense("CaseManagement",                          "00000003-6945-499D-B953-EFCC04FA4841");
		public static readonly Guid ChannelPartner                          = AddLicense("ChannelPartner",                          "00000003-22AB-B930-FE4C-B04D9100C850");
		/// <summary>
		/// Configurator, ConsumerConfigurator, CustomerConfigurator and ContractRenewal show that
		/// the list is not kept in strict alphabetical order. Placement matters only because it
		/// sets the order of the AddLicense calls. The obsolete alias further down is the one entry
		/// whose position the code depends on.
		/// </summary>
		public static readonly Guid Configurator                            = AddLicense("Configurator",                            "00000003-2A34-4390-AB87-A7E93EC9D8EB");
		public static readonly Guid ConsumerConfigurator                    = AddLicense("ConsumerConfigurator",                    "00000003-7172-4653-9A7A-0F1890F2731A");
		public static readonly Guid CustomerConfigurator                    = AddLicense("CustomerConfigurator",                    "00000003-3A0A-42AF-BEC1-7995D5013557");
		public static readonly Guid ContractRenewal                         = AddLicense("ContractRenewal",                         "00000003-3135-4FDF-96DD-D043E2DB4FBC");
		public static readonly Guid CreditCardProcessing                    = AddLicense("CreditCardProcessing",                    "00000003-B28F-4D1B-B2ED-A939891863BE");
		public static readonly Guid CustomerConnectStoreFront               = AddLicense("CustomerConnectStoreFront",               "00000003-5C1B-4844-8927-C499EB67CF2A");
		/// <summary>
		/// CustomerManagedInventory here and SupplierManagedInventory near the end are independent
		/// registrations with different identifiers.
		/// </summary>
		public static readonly Guid CustomerManagedInventory                = AddLicense("CustomerManagedInventory",                "00000003-87CD-4F4C-85E8-7D2BA26BBED4");
		public static readonly Guid CustomerRelationshipManagement          = AddLicense("CustomerRelationshipManagement",          "00000003-9662-4B1D-AD67-8D90C3599092");
		public static readonly Guid DealerNetworkManagement                 = AddLicense("DealerNetworkManagement",                 "00000003-C47A-DC3D-3DF7-044C9E1C5075");
		public static readonly Guid DeferredRevenue                         = AddLicense("DeferredRevenue",                         "00000003-EA70-4EE0-9197-5AFD6454F7F4");
		public static readonly Guid DynamicAttributes                       = AddLicense("DynamicAttributes",                       "00000003-995A-1C87-E272-FB469D50A1F3");
		public static readonly Guid EdiDemandManagement                     = AddLicense("EdiDemandManagement",                     "00000003-5533-4FC3-B4AC-3513D98DFFDB");
		/// <summary>
		/// Digits are allowed in both the field name and the string, as here. The string still
		/// matches the symbol exactly.
		/// </summary>
		public static readonly Guid EdiVantage80x                           = AddLicense("EdiVantage80x",                           "00000003-9626-49E0-BDF7-0C51C938E171");
		public static readonly Guid Engineering                             = AddLicense("Engineering",                             "00000003-872E-409C-803C-1B2C99F62006");
		public static readonly Guid EnhancedQualityAssurance                = AddLicense("EnhancedQualityAssurance",                "00000003-4CCB-4DB7-B032-C9AA970400FD");
		/// <summary>
		/// Each of the three BrironixCommerceConnect entries makes its own AddLicense call with its
		/// own identifier. A shared prefix gives them no grouping in this class.
		/// </summary>
		public static readonly Guid BrironixCommerceConnectConsumer           = AddLicense("BrironixCommerceConnectConsumer",           "00000003-2AA0-4455-9BD6-2B00B9810DCD");
		public static readonly Guid BrironixCommerceConnectCustomer           = AddLicense("BrironixCommerceConnectCustomer",           "00000003-D8EC-4F49-934A-7D611532EF4F");
		public static readonly Guid BrironixCommerceConnectSupplier           = AddLicense("BrironixCommerceConnectSupplier",           "00000003-F8B3-4FE8-848B-4EF8006A7245");
		/// <summary>
		/// IntegratedFieldService must stay declared above BrironixFieldServiceAutomation. Static
		/// initialisers run in textual order, so if the alias came first it would copy Guid.Empty,
		/// not this identifier.
		/// </summary>
		public static readonly Guid IntegratedFieldService                  = AddLicense("IntegratedFieldService",                  "00000003-AF70-5245-80C2-F642B5E73A25");
		/// <summary>Use IntegratedFieldService instead.</summary>
		[Obsolete("Use IntegratedFieldService instead.")]
		public static readonly Guid BrironixFieldServiceAutomation            = IntegratedFieldService;
		/// <summary>
		/// The alias holds the same value as IntegratedFieldService, so comparisons against either
		/// field give the same result. Code that still reads the alias gets a compiler warning from
		/// the Obsolete attribute but keeps working. No AddLicense call is made under the alias's
		/// own name.
		/// </summary>
		public static readonly Guid EstimateQuoteManagement                 = AddLicense("EstimateQuoteManagement",                 "00000003-4CD9-406F-B1D4-DF4DCDD8BBDD");
		public static readonly Guid ExpenseManagement                       = AddLicense("ExpenseManagement",                       "00000003-14A1-49A8-BD10-F2A22E78485D");
		public static readonly Guid ExpressShip                             = AddLicense("ExpressShip",                             "00000003-0133-492B-A660-0732D315D2DB");
		/// <summary>
		/// ExternalCRMIntegration and ExternalPayrollIntegration are registered separately from
		/// ADPPayrollIntegration and CustomerRelationshipManagement, each with its own identifier.
		/// </summary>
		public static readonly Guid ExternalCRMIntegration                  = AddLicense("ExternalCRMIntegration",                  "00000003-F618-2F84-7CC9-8C489E0FAB91");
		public static readonly Guid ExternalPayrollIntegration              = AddLicense("ExternalPayrollIntegration",              "00000003-5E1B-4D6D-3F51-4243B2AA19FB");
		/// <summary>
		/// FieldServiceManagement, MobileFieldService and IntegratedFieldService are three separate
		/// registrations with different identifiers. Only BrironixFieldServiceAutomation shares a
		/// value with another field.
		/// </summary>
		public static readonly Guid FieldServiceManagement                  = AddLicense("FieldServiceManagement",                  "00000003-1122-4A7E-9B45-A5E29260A1AF");
		public static readonly Guid GeneralLedger                           = AddLicense("GeneralLedger",                           "00000003-B4B9-474B-AE63-C1026FFB75A6");
		public static readonly Guid Handheld                                = AddLicense("Handheld",                                "00000003-51D9-4719-911A-89517323FC69");
		public static readonly Guid InventoryManagement                     = AddLicense("InventoryManagement",                     "00000003-04A4-44A7-992B-6B25CC15DC22");
		public static readonly Guid JobManagement                           = AddLicense("JobManagement",                           "00000003-ADC3-42DE-AD1C-E6BC73C9DB2E");
		public static readonly Guid LandedCostContainerTracking             = AddLicense("LandedCostContainerTracking",             "00000003-855D-4750-B174-6C6104E1F1E6");
		public static readonly Guid LocationManagement                      = AddLicense("LocationManagement",                      "00000003-A76F-AC6D-9964-954AABC30634");
		public static readonly Guid MaintenanceManagement                   = AddLicense("MaintenanceManagement",                   "00000003-5B54-439B-B1B2-629925CAA9DE");
		public static readonly Guid MaterialRequirementsPlanning            = AddLicense("MaterialRequirementsPlanning",            "00000003-EBC2-4198-B47F-957FBD7349B8");
		public static readonly Guid MESDataCollection                       = AddLicense("MESDataCollection",                       "00000003-8FFA-4592-8867-79375577C69C");
		public static readonly Guid MobileFieldService                      = AddLicense("MobileFieldService",                      "00000003-34D1-4AF8-9C86-B3D74C61170F");
		/// <summary>
		/// The Android and iOS entries are two registrations, so the class gives each its own Guid
		/// even though the names differ only in their last part.
		/// </summary>
		public static readonly Guid MobileConnectAndroid                    = AddLicense("MobileConnectAndroid",                    "00000003-9C77-4EB4-987B-EBA8BC38D5EA");
		public static readonly Guid MobileConnectiOS                        = AddLicense("MobileConnectiOS",                        "00000003-D087-4CD2-8602-292803745F9F");
		/// <summary>
		/// MultiLevelEngineering here, and SingleLevelEngineering and Engineering elsewhere in the
		/// list, each get a distinct identifier. The class states no relation between them.
		/// </summary>
		public static readonly Guid MultiCurrencyManagement                 = AddLicense("MultiCurrencyManagement",                 "00000003-A46D-4230-81D3-B1FE00C264AA");
		public static readonly Guid MultiLevelEngineering                   = AddLicense("MultiLevelEngineering",                   "00000003-4907-4F70-BB82-DA832F0FB0CB");
		public static readonly Guid MultiLevelJob                           = AddLicense("MultiLevelJob",                           "00000003-DD94-4830-A72E-1D4821A3295D");
		public static readonly Guid MultiLevelQuote                         = AddLicense("MultiLevelQuote",                         "00000003-02D4-4612-967D-917E97D5A007");
		public static readonly Guid MultipleBooks                           = AddLicense("MultipleBooks",                           "00000003-DF75-4A09-9F7A-9759F9FE8055");
		public static readonly Guid MultipleDivision                        = AddLicense("MultipleDivision",                        "00000003-6E76-4036-BB5E-CAF8A90CD61E");
		public static readonly Guid MultipleWarehouse                       = AddLicense("MultipleWarehouse",                       "00000003-35C5-4451-9891-A23CA55BB6AE");
		public static readonly Guid OrderManagement                         = AddLicense("OrderManagement",                         "00000003-C138-457F-B3F2-C4F83F04155D");
		public static readonly Guid PackOutManagement                       = AddLicense("PackOutManagement",                       "00000003-52DE-419A-A659-917CA2715DB8");
		public static readonly Guid PaymentInstruments                      = AddLicense("PaymentInstruments",                      "00000003-EB91-48CE-97FE-50DEA3604304");
		public static readonly Guid Payroll                                 = AddLicense("Payroll",                                 "00000003-497C-4466-88B0-CA71E8CA3473");
		public static readonly Guid PettyCash                               = AddLicense("PettyCash",                               "00000003-0BE4-4CB0-89CC-0A96FBC4F069");
		public static readonly Guid ProjectBilling                          = AddLicense("ProjectBilling",                          "00000003-F8F8-4C91-A2DC-BE83EE8210BB");
		public static readonly Guid ProjectManagement                       = AddLicense("ProjectManagement",                       "00000003-5DA3-4853-ABAA-214ED1162510");
		public static readonly Guid PurchaseContracts                       = AddLicense("PurchaseContracts",                       "00000003-C624-4E28-9DF7-458FD12B1985");
		public static readonly Guid PurchaseManagement                      = AddLicense("PurchaseManagement",                      "00000003-3138-4247-B09D-322F69759673");
		public static readonly Guid QualityAssurance                        = AddLicense("QualityAssurance",                        "00000003-1A04-47FF-8D03-380BB04B51CD");
		public static readonly Guid RebatesPromotionsAndRoyalties           = AddLicense("RebatesPromotionsAndRoyalties",           "00000003-3AF4-4470-8E1F-38B41C853B19");
		/// <summary>
		/// Every entry in this class follows the same shape: a public static readonly Guid, a name
		/// string and an identifier string. A new module added in this form takes part in the same
		/// ordered initialisation as the others.
		/// </summary>
		public static readonly Guid ReplicationServer                       = AddLicense("ReplicationServer",                       "00000003-772A-4C66-991C-4C07EB2F0B75");
		public static readonly Guid RohsWeeeManagement                      = AddLicense("RohsWeeeManagement",                      "00000003-886E-4FCC-8702-FC199E84F2BE");
		public static readonly Guid Scheduling                              = AddLicense("Scheduling",                              "00000003-D103-4A3F-A28A-21EAC9DDD3D6");
		public static readonly Guid ShippingReceiving                       = AddLicense("ShippingReceiving",                       "00000003-6F51-4AEE-B861-37D674D0FC3B");
		public static readonly Guid SingleLevelEngineering                  = AddLicense("SingleLevelEngineering",                  "00000003-AD49-407C-9C70-A13EA2A7FFBC");
		/// <summary>
		/// Each Sls-prefixed entry from here through SlsResidentialManagement makes its own call.
		/// SlsOnlineClaimingForResidentialManagement has the longest name in the class and breaks
		/// the column alignment, which has no effect on the call.
		/// </summary>
		public static readonly Guid SlsAssessmentsAndFormsDesigner          = AddLicense("SlsAssessmentsAndFormsDesigner",          "00000003-147E-4943-A64A-50A11371137A");
		public static readonly Guid SlsClinicalCare                         = AddLicense("SlsClinicalCare",                         "00000003-84DB-47EC-B14E-3B581F538687");
		public static readonly Guid SlsCommunityServices                    = AddLicense("SlsCommunityServices",                    "00000003-D11B-4F5A-9316-CFCEF2DC26E0");
		public static readonly Guid SlsICareIntegration                     = AddLicense("SlsICareIntegration",                     "00000003-61A7-44A5-9492-994D1FBAA6C2");
		public static readonly Guid SlsOnlineClaimingForResidentialManagement = AddLicense("SlsOnlineClaimingForResidentialManagement", "00000003-7DCA-4793-9C91-4BA293FB0FBA");
		public static readonly Guid SlsOutboundEdiInterface                 = AddLicense("SlsOutboundEdiInterface",                 "00000003-A3AC-49A5-942D-B67EA6281CDC");
		public static readonly Guid SlsResidentialManagement                = AddLicense("SlsResidentialManagement",                "00000003-3DF9-4D5F-99F8-27DF8D310625");
		public static readonly Guid SupplierManagedInventory                = AddLicense("SupplierManagedInventory",                "00000003-42FD-4B3F-BDCB-AB113907D707");
		public static readonly Guid SupplierRelationshipManagement          = AddLicense("SupplierRelationshipManagement",          "00000003-03B9-4194-92D9-DBAA4DF02F07");
		public static readonly Guid Surveys                                 = AddLicense("Surveys",                                 "00000003-DA02-4D2F-AB4C-C9F7444D6868");
		/// <summary>
		/// TaxConnect, TaxConnectST and TaxConnectUT are three independent registrations. Holding
		/// one field's value says nothing about the other two in this class.
		/// </summary>
		public static readonly Guid TaxConnect                              = AddLicense("TaxConnect",                              "00000003-9294-4F7E-A0F9-A948A4882B76");
		public static readonly Guid TaxConnectST                            = AddLicense("TaxConnectST",                            "00000003-EA97-46E9-94A9-2B59FE4246F3");
		public static readonly Guid TaxConnectUT                            = AddLicense("TaxConnectUT",                            "00000003-7777-447D-BA2C-059745BBAA8F");
		public static readonly Guid ThirdPartyWMSIntegration                = AddLicense("ThirdPartyWMSIntegration",                "00000003-76EE-DA42-634E-954DAF7408D7");
		/// <summary>
		/// TimeManagement is the last initialiser in textual order. Once it has been assigned,
		/// every AddLicense call in this class has returned and every field holds its final value.
		/// </summary>
		public static readonly Guid TimeManagement                          = AddLicense("TimeManagement",                          "00000003-7D9A-4D94-AE00-8168D93B4BB4");
	}
}
