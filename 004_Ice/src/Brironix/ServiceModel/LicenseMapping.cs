/*
 * Turns a module abbreviation into a license Guid, either from a Module enum value or from the
 * abbreviation's text. The two GetIceLicense overloads are separate static switch tables that
 * share no state, so they can be called in any order. Each case returns a Guid read from either
 * Erp.License.ErpLicensableModules or Ice.License.LicensableModules, whichever one holds that
 * module. The overloads handle unmatched input differently: the enum overload returns Guid.Empty,
 * while the string overload throws. A module added to one table needs a matching case in the
 * other, and a Module member for the enum overload, or the two lookups will disagree.
 */
using System;

namespace Brironix.ServiceModel
{
    /// <summary>
    /// Use this class to convert between module abbreviations and Ice License Ids
    /// </summary>
    [Obsolete("Use Ice.License.LicensableModules instead.")]
    public class LicenseMapping
    {
        /// <summary>
        /// Members have no explicit values, so each one gets its declaration index: AP is 0, AM is
        /// 1, AR is 2, AIM is 8, and AUM, the last, is 107. Inserting or reordering members
        /// renumbers every member after that point, which matters to any code that stores or casts
        /// the integer. Adding new members after AUM keeps existing numbers stable.
        /// Module.X.ToString() gives the bare name, e.g. "AP", which is the same text the string
        /// overload matches.
        /// </summary>
        public enum Module
        {
            /// <summary>
            /// AP is the first member, so it is also default(Module). An uninitialized Module
            /// field, or a cast of zero, reads as AP rather than as "no module".
            /// </summary>
            AP,         //AccountsPayable
            AM,         //AdvancedMaterialManagement
            AR,         //AccountsReceivable
            AV,         //DocumentManagement
            BM,         //Engineering
            CM,         //MultiCurrencyManagement
            CR,         //CustomerRelationshipManagement
            CC,         //CustomerConnectStoreFront
            AIM,        //AdvancedInventoryManagement
            FA,         //AssetManagement
            DE,         //MESDataCollection
            EQ,         //EstimateQuoteManagement
            ES,         //Scheduling
            ED,         //EdiVantage80x
            FS,         //FieldServiceManagement
            GL,         //GeneralLedger
            IM,         //InventoryManagement
            JC,         //JobManagement
            MS,         //MultiSiteManagement
            MR,         //MaterialRequirementsPlanning
            OM,         //OrderManagement
            PC,         //Configurator
            APC,        //AdvancedConfigurator
            DA,         //DynamicAttributes
            PM,         //PurchaseManagement
            PR,         //Payroll
            QA,         //QualityAssurance
            RQ,         //SupplierRelationshipManagement
            SR,         //ShippingReceiving
            SV,         //ExecutiveDashboard
            /// <summary>
            /// EB and BP further down share one target. Both overloads return
            /// Ice.License.LicensableModules.BusinessProcessManagement for either, so a Guid from
            /// that field cannot be mapped back to a single abbreviation.
            /// </summary>
            EB,         //BusinessProcessManagement
            AS,         //PackOutManagement
            XS,         //ExpressShip
            PJ,         //ProjectManagement
            PS,         //AdvancedPlanningAndScheduling
            AC,	        //AdvancedCostManagement
            MW,         //MultipleWarehouse
            PU,         //AdvancedPurchasing
            MD,         //MultipleDivision
            CP,         //ConsolidatedPurchasing
            MP,         //MultiSitePublish
            HD,         //CaseManagement
            MJ,         //MultiLevelJob
            PD,         //AdvancedProduction
            MQ,	        //MultiLevelQuote
            SE,         //SingleLevelEngineering
            ME,         //MultiLevelEngineering
            PZ,         //Productization
            VZ,         //VerticalizationCreator
            HH,	        //Handheld
            SS,	        //EdiDemandManagement
            PH,	        //PurchaseContracts
            LP,	        //AutoLabelPrintControl
            BP,         //BusinessProcessManagement
            PY,         //ConsolidatedPayment
            GJ,         //MultiSiteGLJournals
            CD,         //CreditCardProcessing
            RP,	        //RebatesPromotionsAndRoyalties
            WB,         //BrironixEverywhereFramework
            SP,         //AttachmentsForSharePoint
            RS,         //ReplicationServer
            IC,         //MultiTenant
            MB,         //MultipleBooks
            SI,         //SupplierManagedInventory
            CI,         //CustomerManagedInventory
            LC,         //LandedCostContainerTracking
            WE,         //RohsWeeeManagement
            TC,         //TaxConnect
            /// <summary>
            /// Three-letter members such as EES and EQA are separate from their two-letter
            /// neighbours. The string overload matches whole text, so "EE" or "EQ" never reaches
            /// them.
            /// </summary>
            EES,        //EnterpriseSearchPremium
            MM,         //MaintenanceManagement
            EQA,        //EnhancedQualityAssurance
            PB,         //ProjectBilling
            TM,         //TimeManagement
            EM,         //ExpenseManagement
            AA,         //AdvancedAllocations
            PI,         //PaymentInstruments
            SY,         //Surveys
            SRM,        //SlsResidentialManagement
            SCS,        //SlsCommunityServices
            SOC,        //SlsOnlineClaimingForResidentialManagement
            SCI,        //SlsICareIntegration
            SCC,        //SlsClinicalCare
            SAF,        //SlsAssessmentsAndFormsDesigner
            SOE,        //SlsOutboundEdiInterface
            SDK,        //IceSdk
            TCS,        //TaxConnectST
            TCU,        //TaxConnectUT
            MFS,        //MobileFieldService
            DRV,        //DeferredRevenue
            CRL,        //ContractRenewal
            PYC,        //PettyCash
            GU,         //GlobalUsers
            EDU,        //EnhancedDataUtility
            AEP,        //AdvancedEstimatingAndPricing
            /// <summary>
            /// The member name LORMEVEX is used verbatim, and the string overload expects exactly
            /// the text "LORMEVEX" for the same module.
            /// </summary>
            LORMEVEX,        //ExternalPayrollIntegration
            PKG,        //AdvancedPackageControl
            EC,         //BrironixElectronicReports
            ARL,        //ARLockbox
            APP,        //APPositivePay
            AMC,        //APMICRChecks
            FSA,        //IntegratedFieldService
            DNM,        //DealerNetworkManagement
            WMS,        //ThirdPartyWMSIntegration
            LMG,        //LocationManagement
            IOT,        //BrironixIoTConnector
            DMT,        //DataManagementTool
            ECB,        //BrironixCollaborate
            /// <summary>
            /// AUM is the last member, with value 107. A module appended after it also needs a case
            /// in both GetIceLicense switches; otherwise the enum overload returns Guid.Empty for
            /// it and the string overload throws.
            /// </summary>
            AUM,        //AdvancedUnitOfMeasure
        }

        /// <summary>
        /// Get Ice license id by module
        /// </summary>
        /// <param name="module">Module Enum</param>
        /// <returns>Corresponding guid</returns>
        public static Guid GetIceLicense(Module module)
        {
            // The cases are constant enum labels, so their order does not affect which one
            // matches. DA, for example, sits between AIM and FA here, although it is declared
            // after APC in Module. No argument check runs first: any value of the underlying int,
            // named or not, reaches this switch.
            switch (module)
            {
                // Most modules resolve through Erp.License.ErpLicensableModules. Others, such as
                // AV, MS, SV and EB, are read from Ice.License.LicensableModules instead. The
                // source class differs from case to case, so it has to be checked when copying a
                // line.
                case Module.AP: return Erp.License.ErpLicensableModules.AccountsPayable;
                case Module.APC: return Erp.License.ErpLicensableModules.AdvancedConfigurator;
                case Module.AM: return Erp.License.ErpLicensableModules.AdvancedMaterialManagement;
                case Module.AR: return Erp.License.ErpLicensableModules.AccountsReceivable;
                case Module.AV: return Ice.License.LicensableModules.DocumentManagement;
                case Module.BM: return Erp.License.ErpLicensableModules.Engineering;
                case Module.CM: return Erp.License.ErpLicensableModules.MultiCurrencyManagement;
                case Module.CR: return Erp.License.ErpLicensableModules.CustomerRelationshipManagement;
                case Module.CC: return Erp.License.ErpLicensableModules.CustomerConnectStoreFront;
                case Module.AIM: return Erp.License.ErpLicensableModules.AdvancedInventoryManagement;
                case Module.DA: return Erp.License.ErpLicensableModules.DynamicAttributes;
                case Module.FA: return Erp.License.ErpLicensableModules.AssetManagement;
                case Module.DE: return Erp.License.ErpLicensableModules.MESDataCollection;
                case Module.EQ: return Erp.License.ErpLicensableModules.EstimateQuoteManagement;
                case Module.ES: return Erp.License.ErpLicensableModules.Scheduling;
                case Module.ED: return Erp.License.ErpLicensableModules.EdiVantage80x;
                case Module.FS: return Erp.License.ErpLicensableModules.FieldServiceManagement;
                case Module.GL: return Erp.License.ErpLicensableModules.GeneralLedger;
                case Module.IM: return Erp.License.ErpLicensableModules.InventoryManagement;
                case Module.JC: return Erp.License.ErpLicensableModules.JobManagement;
                case Module.MS: return Ice.License.LicensableModules.MultiSiteManagement;
                case Module.MR: return Erp.License.ErpLicensableModules.MaterialRequirementsPlanning;
                // The returned value comes straight from the named static field; this method
                // builds or parses no Guid itself.
                case Module.OM: return Erp.License.ErpLicensableModules.OrderManagement;
                case Module.PC: return Erp.License.ErpLicensableModules.Configurator;
                case Module.PM: return Erp.License.ErpLicensableModules.PurchaseManagement;
                case Module.PR: return Erp.License.ErpLicensableModules.Payroll;
                case Module.QA: return Erp.License.ErpLicensableModules.QualityAssurance;
                case Module.RQ: return Erp.License.ErpLicensableModules.SupplierRelationshipManagement;
                case Module.SR: return Erp.License.ErpLicensableModules.ShippingReceiving;
                case Module.SV: return Ice.License.LicensableModules.ExecutiveDashboard;
                // EB returns the same field as BP below.
                case Module.EB: return Ice.License.LicensableModules.BusinessProcessManagement;
                case Module.AS: return Erp.License.ErpLicensableModules.PackOutManagement;
                case Module.XS: return Erp.License.ErpLicensableModules.ExpressShip;
                case Module.PJ: return Erp.License.ErpLicensableModules.ProjectManagement;
                case Module.PS: return Erp.License.ErpLicensableModules.AdvancedPlanningAndScheduling;
                case Module.AC: return Erp.License.ErpLicensableModules.AdvancedCostManagement;
                case Module.MW: return Erp.License.ErpLicensableModules.MultipleWarehouse;
                case Module.PU: return Erp.License.ErpLicensableModules.AdvancedPurchasing;
                case Module.MD: return Erp.License.ErpLicensableModules.MultipleDivision;
                case Module.CP: return Ice.License.LicensableModules.ConsolidatedPurchasing;
                case Module.MP: return Ice.License.LicensableModules.MultiSitePublish;
                case Module.HD: return Erp.License.ErpLicensableModules.CaseManagement;
                case Module.MJ: return Erp.License.ErpLicensableModules.MultiLevelJob;
                case Module.PD: return Erp.License.ErpLicensableModules.AdvancedProduction;
                case Module.MQ: return Erp.License.ErpLicensableModules.MultiLevelQuote;
                case Module.SE: return Erp.License.ErpLicensableModules.SingleLevelEngineering;
                case Module.ME: return Erp.License.ErpLicensableModules.MultiLevelEngineering;
                case Module.PZ: return Ice.License.LicensableModules.Productization;
                case Module.VZ: return Ice.License.LicensableModules.VerticalizationCreator;
                case Module.HH: return Erp.License.ErpLicensableModules.Handheld;
                case Module.SS: return Erp.License.ErpLicensableModules.EdiDemandManagement;
                case Module.PH: return Erp.License.ErpLicensableModules.PurchaseContracts;
                case Module.LP: return Erp.License.ErpLicensableModules.AutoLabelPrintControl;
                // This is the same Guid as EB above, so callers comparing the returned Guids
                // cannot tell EB from BP.
                case Module.BP: return Ice.License.LicensableModules.BusinessProcessManagement;
                case Module.PY: return Ice.License.LicensableModules.ConsolidatedPayment;
                case Module.GJ: return Ice.License.LicensableModules.MultiSiteGLJournals;
                case Module.CD: return Erp.License.ErpLicensableModules.CreditCardProcessing;
                case Module.RP: return Erp.License.ErpLicensableModules.RebatesPromotionsAndRoyalties;
                case Module.WB: return Ice.License.LicensableModules.BrironixEverywhereFramework;
                case Module.SP: return Ice.License.LicensableModules.AttachmentsForSharePoint;
                case Module.RS: return Erp.License.ErpLicensableModules.ReplicationServer;
                // IC resolves to MultiTenant. The field name is not derived from the letters, so
                // the trailing comments on Module are the guide to which field each case reads.
                case Module.IC: return Ice.License.LicensableModules.MultiTenant;
                case Module.MB: return Erp.License.ErpLicensableModules.MultipleBooks;
                case Module.SI: return Erp.License.ErpLicensableModules.SupplierManagedInventory;
                case Module.CI: return Erp.License.ErpLicensableModules.CustomerManagedInventory;
                case Module.LC: return Erp.License.ErpLicensableModules.LandedCostContainerTracking;
                case Module.WE: return Erp.License.ErpLicensableModules.RohsWeeeManagement;
                case Module.TC: return Erp.License.ErpLicensableModules.TaxConnect;
                case Module.EES: return Ice.License.LicensableModules.EnterpriseSearchPremium;
                case Module.MM: return Erp.License.ErpLicensableModules.MaintenanceManagement;
                case Module.EQA: return Erp.License.ErpLicensableModules.EnhancedQualityAssurance;
                case Module.PB: return Erp.License.ErpLicensableModules.ProjectBilling;
                case Module.TM: return Erp.License.ErpLicensableModules.TimeManagement;
                case Module.EM: return Erp.License.ErpLicensableModules.ExpenseManagement;
                case Module.AA: return Erp.License.ErpLicensableModules.AdvancedAllocations;
                case Module.PI: return Erp.License.ErpLicensableModules.PaymentInstruments;
                case Module.SY: return Erp.License.ErpLicensableModules.Surveys;
                case Module.SRM: return Erp.License.ErpLicensableModules.SlsResidentialManagement;
                case Module.SCS: return Erp.License.ErpLicensableModules.SlsCommunityServices;
                case Module.SOC: return Erp.License.ErpLicensableModules.SlsOnlineClaimingForResidentialManagement;
                case Module.SCI: return Erp.License.ErpLicensableModules.SlsICareIntegration;
                case Module.SCC: return Erp.License.ErpLicensableModules.SlsClinicalCare;
                case Module.SAF: return Erp.License.ErpLicensableModules.SlsAssessmentsAndFormsDesigner;
                case Module.SOE: return Erp.License.ErpLicensableModules.SlsOutboundEdiInterface;
                // The switch ties SDK to the ICESDK field. The spelling in the Module comment
                // beside SDK plays no part in the lookup.
                case Module.SDK: return Ice.License.LicensableModules.ICESDK;
                case Module.TCS: return Erp.License.ErpLicensableModules.TaxConnectST;
                case Module.TCU: return Erp.License.ErpLicensableModules.TaxConnectUT;
                case Module.MFS: return Erp.License.ErpLicensableModules.MobileFieldService;
                case Module.DRV: return Erp.License.ErpLicensableModules.DeferredRevenue;
                case Module.CRL: return Erp.License.ErpLicensableModules.ContractRenewal;
                case Module.PYC: return Erp.License.ErpLicensableModules.PettyCash;
                case Module.GU: return Ice.License.LicensableModules.GlobalUsers;
                case Module.AEP: return Erp.License.ErpLicensableModules.AdvancedEstimatingAndPricing;
                // LORMEVEX maps to ExternalPayrollIntegration here, and the string overload has
                // the matching case under the literal "LORMEVEX".
                case Module.LORMEVEX: return Erp.License.ErpLicensableModules.ExternalPayrollIntegration;
                case Module.PKG: return Erp.License.ErpLicensableModules.AdvancedPackageControl;
                case Module.EC: return Ice.License.LicensableModules.BrironixElectronicReports;
                case Module.ARL: return Erp.License.ErpLicensableModules.ARLockbox;
                case Module.APP: return Erp.License.ErpLicensableModules.APPositivePay;
                case Module.AMC: return Erp.License.ErpLicensableModules.APMICRChecks;
                case Module.FSA: return Erp.License.ErpLicensableModules.IntegratedFieldService;
                case Module.DNM: return Erp.License.ErpLicensableModules.DealerNetworkManagement;
                case Module.WMS: return Erp.License.ErpLicensableModules.ThirdPartyWMSIntegration;
                case Module.LMG: return Erp.License.ErpLicensableModules.LocationManagement;
                case Module.IOT: return Ice.License.LicensableModules.BrironixIoTConnector;
                case Module.DMT: return Ice.License.LicensableModules.DataManagementTool;
                case Module.ECB: return Ice.License.LicensableModules.BrironixCollaborate;
                case Module.AUM: return Erp.License.ErpLicensableModules.AdvancedUnitOfMeasure;
                // This is reached by any Module value without a case above, including casts of
                // numbers outside 0 to 107 such as (Module)200. Because it returns Guid.Empty,
                // this overload never throws, unlike the string overload. Callers always get a
                // Guid and must compare it with Guid.Empty to detect that no mapping matched.
                default: return Guid.Empty;
            }
        }

        /// <summary>
        /// Get Ice license Id by its abbreviation
        /// </summary>
        /// <param name="moduleAbbreviation">Module abbreviation</param>
        /// <returns>Corresponding guid</returns>
        public static Guid GetIceLicense(string moduleAbbreviation)
        {
            // A C# switch on a string uses ordinal, case-sensitive equality, so "ap" or " AP" with
            // a leading space matches nothing and ends in the default throw. No trimming or case
            // folding happens here, so callers with loosely formatted input must normalise it
            // first. A null argument also matches no case and reaches the default.
            switch (moduleAbbreviation)
            {
                // Each text returns the same field as the enum overload's case for the member of
                // that name. For example, "AEP" and Module.AEP both yield
                // AdvancedEstimatingAndPricing, so GetIceLicense(Module.AEP.ToString()) gives the
                // same Guid as GetIceLicense(Module.AEP).
                case "AEP": return Erp.License.ErpLicensableModules.AdvancedEstimatingAndPricing;
                case "AP": return Erp.License.ErpLicensableModules.AccountsPayable;
                case "APC": return Erp.License.ErpLicensableModules.AdvancedConfigurator;
                case "AM": return Erp.License.ErpLicensableModules.AdvancedMaterialManagement;
                case "AR": return Erp.License.ErpLicensableModules.AccountsReceivable;
                case "AV": return Ice.License.LicensableModules.DocumentManagement;
                case "BM": return Erp.License.ErpLicensableModules.Engineering;
                case "CM": return Erp.License.ErpLicensableModules.MultiCurrencyManagement;
                case "CR": return Erp.License.ErpLicensableModules.CustomerRelationshipManagement;
                case "CC": return Erp.License.ErpLicensableModules.CustomerConnectStoreFront;
                case "AIM": return Erp.License.ErpLicensableModules.AdvancedInventoryManagement;
                case "DA": return Erp.License.ErpLicensableModules.DynamicAttributes;
                case "FA": return Erp.License.ErpLicensableModules.AssetManagement;
                case "DE": return Erp.License.ErpLicensableModules.MESDataCollection;
                case "EQ": return Erp.License.ErpLicensableModules.EstimateQuoteManagement;
                case "ES": return Erp.License.ErpLicensableModules.Scheduling;
                case "ED": return Erp.License.ErpLicensableModules.EdiVantage80x;
                case "FS": return Erp.License.ErpLicensableModules.FieldServiceManagement;
                case "GL": return Erp.License.ErpLicensableModules.GeneralLedger;
                case "IM": return Erp.License.ErpLicensableModules.InventoryManagement;
                case "JC": return Erp.License.ErpLicensableModules.JobManagement;
                // MS, like AV, reads from Ice.License.LicensableModules in both overloads. Keeping
                // the source class identical across the two switches is what keeps their results
                // equal.
                case "MS": return Ice.License.LicensableModules.MultiSiteManagement;
                case "MR": return Erp.License.ErpLicensableModules.MaterialRequirementsPlanning;
                case "OM": return Erp.License.ErpLicensableModules.OrderManagement;
                case "PC": return Erp.License.ErpLicensableModules.Configurator;
                case "PM": return Erp.License.ErpLicensableModules.PurchaseManagement;
                case "PR": return Erp.License.ErpLicensableModules.Payroll;
                case "QA": return Erp.License.ErpLicensableModules.QualityAssurance;
                case "RQ": return Erp.License.ErpLicensableModules.SupplierRelationshipManagement;
                case "SR": return Erp.License.ErpLicensableModules.ShippingReceiving;
                case "SV": return Ice.License.LicensableModules.ExecutiveDashboard;
                case "EB": return Ice.License.LicensableModules.BusinessProcessManagement;
                case "AS": return Erp.License.ErpLicensableModules.PackOutManagement;
                case "XS": return Erp.License.ErpLicensableModules.ExpressShip;
                case "PJ": return Erp.License.ErpLicensableModules.ProjectManagement;
                case "PS": return Erp.License.ErpLicensableModules.AdvancedPlanningAndScheduling;
                case "AC": return Erp.License.ErpLicensableModules.AdvancedCostManagement;
                case "MW": return Erp.License.ErpLicensableModules.MultipleWarehouse;
                case "PU": return Erp.License.ErpLicensableModules.AdvancedPurchasing;
                case "MD": return Erp.License.ErpLicensableModules.MultipleDivision;
                case "CP": return Ice.License.LicensableModules.ConsolidatedPurchasing;
                case "MP": return Ice.License.LicensableModules.MultiSitePublish;
                case "HD": return Erp.License.ErpLicensableModules.CaseManagement;
                case "MJ": return Erp.License.ErpLicensableModules.MultiLevelJob;
                case "PD": return Erp.License.ErpLicensableModules.AdvancedProduction;
                case "MQ": return Erp.License.ErpLicensableModules.MultiLevelQuote;
                case "SE": return Erp.License.ErpLicensableModules.SingleLevelEngineering;
                case "ME": return Erp.License.ErpLicensableModules.MultiLevelEngineering;
                case "PZ": return Ice.License.LicensableModules.Productization;
                case "VZ": return Ice.License.LicensableModules.VerticalizationCreator;
                case "HH": return Erp.License.ErpLicensableModules.Handheld;
                case "SS": return Erp.License.ErpLicensableModules.EdiDemandManagement;
                case "PH": return Erp.License.ErpLicensableModules.PurchaseContracts;
                case "LP": return Erp.License.ErpLicensableModules.AutoLabelPrintControl;
                // This is the same field as "EB" above.
                case "BP": return Ice.License.LicensableModules.BusinessProcessManagement;
                case "PY": return Ice.License.LicensableModules.ConsolidatedPayment;
                case "GJ": return Ice.License.LicensableModules.MultiSiteGLJournals;
                case "CD": return Erp.License.ErpLicensableModules.CreditCardProcessing;
                case "RP": return Erp.License.ErpLicensableModules.RebatesPromotionsAndRoyalties;
                case "WB": return Ice.License.LicensableModules.BrironixEverywhereFramework;
                case "SP": return Ice.License.LicensableModules.AttachmentsForSharePoint;
                case "RS": return Erp.License.ErpLicensableModules.ReplicationServer;
                case "IC": return Ice.License.LicensableModules.MultiTenant;
                case "MB": return Erp.License.ErpLicensableModules.MultipleBooks;
                case "SI": return Erp.License.ErpLicensableModules.SupplierManagedInventory;
                case "CI": return Erp.License.ErpLicensableModules.CustomerManagedInventory;
                case "LC": return Erp.License.ErpLicensableModules.LandedCostContainerTracking;
                case "WE": return Erp.License.ErpLicensableModules.RohsWeeeManagement;
                case "TC": return Erp.License.ErpLicensableModules.TaxConnect;
                case "EES": return Ice.License.LicensableModules.EnterpriseSearchPremium;
                case "MM": return Erp.License.ErpLicensableModules.MaintenanceManagement;
                case "EQA": return Erp.License.ErpLicensableModules.EnhancedQualityAssurance;
                case "PB": return Erp.License.ErpLicensableModules.ProjectBilling;
                case "TM": return Erp.License.ErpLicensableModules.TimeManagement;
                case "EM": return Erp.License.ErpLicensableModules.ExpenseManagement;
                case "AA": return Erp.License.ErpLicensableModules.AdvancedAllocations;
                case "PI": return Erp.License.ErpLicensableModules.PaymentInstruments;
                case "SY": return Erp.License.ErpLicensableModules.Surveys;
                case "SRM": return Erp.License.ErpLicensableModules.SlsResidentialManagement;
                case "SCS": return Erp.License.ErpLicensableModules.SlsCommunityServices;
                case "SOC": return Erp.License.ErpLicensableModules.SlsOnlineClaimingForResidentialManagement;
                case "SCI": return Erp.License.ErpLicensableModules.SlsICareIntegration;
                case "SCC": return Erp.License.ErpLicensableModules.SlsClinicalCare;
                case "SAF": return Erp.License.ErpLicensableModules.SlsAssessmentsAndFormsDesigner;
                case "SOE": return Erp.License.ErpLicensableModules.SlsOutboundEdiInterface;
                // Only the exact uppercase text "SDK" matches. Variants such as "Sdk" fall through
                // to the default and throw.
                case "SDK": return Ice.License.LicensableModules.ICESDK;
                case "TCS": return Erp.License.ErpLicensableModules.TaxConnectST;
                case "TCU": return Erp.License.ErpLicensableModules.TaxConnectUT;
                case "MFS": return Erp.License.ErpLicensableModules.MobileFieldService;
                case "DRV": return Erp.License.ErpLicensableModules.DeferredRevenue;
                case "CRL": return Erp.License.ErpLicensableModules.ContractRenewal;
                case "PYC": return Erp.License.ErpLicensableModules.PettyCash;
                case "GU": return Ice.License.LicensableModules.GlobalUsers;
                case "PKG": return Erp.License.ErpLicensableModules.AdvancedPackageControl;
                // SU, XA, UD and VB have cases only in this overload. Module has no members with
                // these names, so these modules can be looked up by text but not through the enum
                // overload.
                case "SU": return Ice.License.LicensableModules.SU;
                case "XA": return Ice.License.LicensableModules.XA;
                case "UD": return Ice.License.LicensableModules.UD;
                case "VB": return Ice.License.LicensableModules.VB;
                case "EC": return Ice.License.LicensableModules.BrironixElectronicReports;
                case "ARL": return Erp.License.ErpLicensableModules.ARLockbox;
                case "APP": return Erp.License.ErpLicensableModules.APPositivePay;
                case "AMC": return Erp.License.ErpLicensableModules.APMICRChecks;
                // LORMEVEX and FSA appear in a different order from the Module switch. This is harmless
                // because each case stands alone.
                case "LORMEVEX": return Erp.License.ErpLicensableModules.ExternalPayrollIntegration;
                // FSA maps to IntegratedFieldService, separate from "FS" (FieldServiceManagement)
                // and "MFS" (MobileFieldService). Exact matching keeps these similar texts apart.
                case "FSA": return Erp.License.ErpLicensableModules.IntegratedFieldService;
                case "DNM": return Erp.License.ErpLicensableModules.DealerNetworkManagement;
                case "WMS": return Erp.License.ErpLicensableModules.ThirdPartyWMSIntegration;
                case "LMG": return Erp.License.ErpLicensableModules.LocationManagement;
                case "IOT": return Ice.License.LicensableModules.BrironixIoTConnector;
                case "DMT": return Ice.License.LicensableModules.DataManagementTool;
                case "ECB": return Ice.License.LicensableModules.BrironixCollaborate;
                // AUM is the last named case. A new abbreviation can go anywhere above the
                // default, but it also needs the same target as its enum counterpart.
                case "AUM": return Erp.License.ErpLicensableModules.AdvancedUnitOfMeasure;
                // Unmatched text, including null, throws a plain System.Exception rather than an
                // ArgumentException, so a caller catching only argument exceptions will not catch
                // it. The message quotes the input; for "ZZ" it reads Invalid module abbreviation
                // "ZZ".
                default: throw new Exception(string.Format("Invalid module abbreviation \"{0}\"", moduleAbbreviation));
            }
        }
    }
}
