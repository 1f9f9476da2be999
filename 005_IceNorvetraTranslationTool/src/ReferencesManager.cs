using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Ice.Lib;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// This manager coordinates the usage of the ReferencesDoc and the AssemblyReferencesDoc. The first of which deals with
    /// mappings between adapters and the BOs that can be called from those adapter methods, and the references made within
    /// those methods that could result in calls to either other adapters, BOs, or even within adapters. This is a way of
    /// mapping as much of that info as possible at the static AND dynamic level. This is combined into the secondary document
    /// that deals with the complete list of BOs, Libraries, Interfaces and AdaptersTypes that are used in the current assembly.
    /// 
    /// The information created in this document ultimately becomes a way for the client to know more precisely what it needs
    /// to be aware of for ultimate client side caching of mostly static data.
    /// </summary>
    internal class ReferencesManager
    {
        private ReferencesDoc refDoc;
        private AssemblyReferencesDoc assmDoc;
        private ContextManager context;
        private RulesManager rules;
        /// <summary>
        /// The adapter class currently being visited; used to skip adapter references a class makes
        /// to itself.
        /// </summary>
        private string currentClassName;
        private bool isAdapterAssm;
        private List<string> modules = new List<string>();
        private List<string> iceModules = new List<string>();
        private List<string> editions = new List<string>();

        public ReferencesManager(string vdirFolder, string assembly)
        {
            refDoc = new ReferencesDoc(vdirFolder);
            assmDoc = new AssemblyReferencesDoc(vdirFolder, assembly);
        }

        public void Save()
        {
            refDoc.Save();
            assmDoc.Save();
        }

        /// <summary>
        /// Must be called for each assembly before any Visit method, because the Visit methods use
        /// context and rules.
        /// </summary>
        public void Reset(ContextManager context, RulesManager rules)
        {
            this.context = context;
            this.rules = rules;
            currentClassName = null;
            refDoc.Refresh();
            isAdapterAssm = context.AssemblyName.StartsWith("Ice.Adapters.") || context.AssemblyName.StartsWith("Erp.Adapters.") || context.AssemblyName.StartsWith("Csf*.Adapters.");
        }

        public void VisitClass(string className)
        {
            //Keep track of an adapter class
            if (isAdapterAssm && !rules.IsFormOrControl(className))
            {
                // The third argument marks classes derived from LaunchFormOptions as args classes.
                refDoc.EnterClass(this.context.AssemblyName, className, this.rules.Inheritance.IsTypeOf(className, "Ice.Lib.Framework.LaunchFormOptions", false));
                currentClassName = className;
            }
            //This rule explicitly adds a menu of this program as an app that is dependent on this app vdir being loaded
            //in cases where this menu code was a precompiled dll
            if (rules.IsLormevexBaseForm(className))
            {
                // Each form class adds a reference to the Menu BO GetById method.
                assmDoc.AddRefToCurrent("Ice.Contracts.BO.Menu", "Ice.Proxy.BO.MenuImpl", "GetById", ReferencesDoc.RefType.BOMethodRef);
            }
        }

        public void VisitMethod(string className, string methodName)
        {
            VisitMethod(className, methodName, false);
        }

        public void VisitMethod(string className, string methodName, bool alwaysInclude)
        {
            //Keep track of a list of all the methods in an adapter
            if (isAdapterAssm && !rules.IsFormOrControl(className))
            {
                // Existing refs are cleared unless alwaysInclude is set; an always-included method
                // keeps refs recorded on earlier runs.
                refDoc.EnterAdapterMethod(this.context.AssemblyName, className, methodName, !alwaysInclude);
                if (alwaysInclude)
                {
                    refDoc.AlwaysIncludeMethod(this.context.AssemblyName, className, methodName);
                }
            }
        }

        public void VisitInvocation(string methodCall, string methodAssembly)
        {
            VisitInvocation(methodCall, methodAssembly, false);
        }

        public void VisitInvocation(string methodCall, string methodAssembly, bool alwaysInclude)
        {
            //This is actually a method reference, so a dynamic and static call. Such as:
            //Ice.Contracts.BO.MyProgramSvcContractと##Ice.Proxy.BO.MyProgramSvcContract.GetList
            //We use it for network mapping
            if (methodAssembly == null)
            {
                methodAssembly = "";
            }
            // Splits the call at its last dot: "A.B.C.GetList" gives method "GetList" and class
            // "A.B.C". A call without a dot gives an empty class with a length of -1, and
            // Substring throws.
            string shortMethodName = methodCall.Substring(methodCall.LastIndexOf('.') + 1);
            string shortClassName = methodCall.Substring(0, methodCall.Length - shortMethodName.Length - 1);
            if (isAdapterAssm && !rules.IsFormOrControl(shortClassName))
            {
                //Keep track of all the adapter methods
                if (methodAssembly.StartsWith("Ice.Adapters.") || methodAssembly.StartsWith("Erp.Adapters.") || methodAssembly.StartsWith("Csf*.Adapters."))
                {
                    refDoc.AddRefToCurrent(methodAssembly, shortClassName, shortMethodName, ReferencesDoc.RefType.AdapterMethodRef);
                    if (alwaysInclude)
                    {
                        refDoc.AlwaysIncludeMethod(methodAssembly, shortClassName, shortMethodName);
                    }
                }
                else if (methodCall.StartsWith("Ice.Contracts.Rpt.") || methodCall.StartsWith("Ice.Contracts.BO.")
                    || methodCall.StartsWith("Erp.Contracts.Rpt.") || methodCall.StartsWith("Erp.Contracts.BO.")
                    || methodCall.StartsWith("Csf*.Contracts.Rpt.") || methodCall.StartsWith("Csf*.Contracts.BO."))
                {
                    //Keep track of BO methods being called in an Adapter, need to verify with DS's becase we have cases like MRImpl.GetList from
                    //within a MRDataSvc....this is especially true for the Submit() method.
                    refDoc.AddRefToCurrent(methodAssembly, shortClassName, shortMethodName, ReferencesDoc.RefType.BOMethodRef);
                    assmDoc.AddRefToCurrent(methodAssembly, shortClassName, shortMethodName, ReferencesDoc.RefType.BOMethodRef);
                }
                else if (methodCall.StartsWith("Ice.Proxy.") || methodCall.StartsWith("Erp.Proxy.") || methodCall.StartsWith("Csf*.Proxy."))
                {
                    //Keep track of BOs being called in an Adapter, need to verify with DS's becase we have cases like MRImpl.GetList from
                    //within a MRDataSvc....this is especially true for the Submit() method.
                    if (methodAssembly.StartsWith("Ice.Contracts.BO.") || methodAssembly.StartsWith("Erp.Contracts.BO.") || methodAssembly.StartsWith("Csf*.Contracts.BO."))
                    {
                        //Convert Proxy to Contracts
                        string tmpClassName = shortClassName.Replace("Ice.Proxy.", "Ice.Contracts.BO.");
                        tmpClassName = tmpClassName.Replace("Erp.Proxy.", "Erp.Contracts.BO.");
                        tmpClassName = tmpClassName.Replace("Csfin.Proxy.", "Csfin.Contracts.BO.");
                        tmpClassName = tmpClassName.Replace("Impl", "");
                        refDoc.AddRefToCurrent(methodAssembly, tmpClassName, shortMethodName, ReferencesDoc.RefType.BOMethodRef);
                        assmDoc.AddRefToCurrent(methodAssembly, tmpClassName, shortMethodName, ReferencesDoc.RefType.BOMethodRef);
                    }
                }
            }

            // Runs for every assembly, adapter or not, so the assembly document records adapter
            // use from forms too.
            if (methodAssembly.StartsWith("Ice.Adapters.") || methodAssembly.StartsWith("Erp.Adapters.") || shortClassName.StartsWith(@"Ice.Adapters.") || shortClassName.StartsWith(@"Erp.Adapters.")
                || shortClassName.StartsWith("Csf*.Adapters.") || methodAssembly.StartsWith("Csf*.Adapters."))
            {
                //Keep track of adapter references, these get link in via _ref( function
                if (!rules.IsFormOrControl(shortClassName) && currentClassName != shortClassName)
                {
                    assmDoc.AddRefToCurrent(methodAssembly, shortClassName, shortMethodName, ReferencesDoc.RefType.AdapterMethodRef);
                }
            }
            // Library references to the assembly being processed are not recorded.
            if (rules.IsLib(methodAssembly) && methodAssembly != this.context.AssemblyName)
            {
                //Keep track of lib references
                this.assmDoc.AddLibRef(methodAssembly);
            }
        }

        public void VisitObjectCreation(string assmName, string typeName)
        {
            //This is wrong, the assmName is CONTAINED in the dynamic type right before the type
            //corresponding to "UbpakAvailableSelectedChanged.ExcuteDataSetArgs" is "UbpakAvailableSelectedChanged"
            if (assmName == null || typeName == null)
            {
                return;
            }

            //Keep track of adapter objects created within an adapter
            if (isAdapterAssm && !rules.IsFormOrControl(typeName))
            {
                // The Erp and Csf* checks here have no trailing dot, unlike the Ice check, so they
                // also match any longer name with that prefix.
                if (assmName.StartsWith(@"Ice.Adapters.") || assmName.StartsWith(@"Erp.Adapters") || assmName.StartsWith(@"Csf*.Adapters"))
                {
                    refDoc.AddRefToCurrent(assmName, typeName, ReferencesDoc.RefType.AdapterCreateRef);
                }
                else if (rules.Inheritance.IsTypeOf(typeName, "System.Data.DataSet", false) && typeName != "System.Data.DataSet")
                {
                    refDoc.AddRefToCurrent(assmName, typeName, ReferencesDoc.RefType.DataSetRef);
                }
                else if (assmName.StartsWith("Ice.Contracts.Rpt.") || assmName.StartsWith("Erp.Contracts.Rpt.")
                    || assmName.StartsWith("Ice.Contracts.BO.") || assmName.StartsWith("Erp.Contracts.BO.")
                    || assmName.StartsWith("Csf*.Contracts.Rpt.") || assmName.StartsWith("Csf*.Contracts.BO."))
                {
                    refDoc.AddRefToCurrent(assmName, typeName, ReferencesDoc.RefType.BOCreateRef);
                }
            }
            if ((assmName.StartsWith(@"Ice.Adapters.") || assmName.StartsWith(@"Erp.Adapters") || assmName.StartsWith("Csf*.Adapters"))
                && !rules.IsFormOrControl(typeName))
            {
                //Keep track of adapter references
                assmDoc.AddRefToCurrent(assmName, typeName, ReferencesDoc.RefType.AdapterCreateRef);
            }
            else if (rules.Inheritance.IsTypeOf(typeName, "System.Data.DataSet", false) && typeName != "System.Data.DataSet")
            {
                assmDoc.AddRefToCurrent(assmName, typeName, ReferencesDoc.RefType.DataSetRef);
            }
            else if (assmName.StartsWith("Ice.Contracts.Rpt.") || assmName.StartsWith("Erp.Contracts.Rpt.")
                || assmName.StartsWith("Ice.Contracts.BO.") || assmName.StartsWith("Erp.Contracts.BO.")
                || assmName.StartsWith("Csf*.Contracts.BO.") || assmName.StartsWith("Csf*.Contracts.Rpt."))
            {
                assmDoc.AddRefToCurrent(assmName, typeName, ReferencesDoc.RefType.BOCreateRef);
            }

            if (rules.IsLib(assmName) && assmName != context.AssemblyName)
            {
                this.assmDoc.AddLibRef(assmName);
            }
        }

        /// <summary>
        /// Collects the licensable module and edition Guid members that are referenced.
        /// </summary>
        /// <param name="typeName"></param>
        public void VisitMember(string typeName, string memberType, string memberName)
        {
            if (typeName == "Erp.License.ErpLicensableModules" && memberType == "System.Guid")
            {
                if (!modules.Contains(memberName))
                {
                    modules.Add(memberName);
                }
            }
            else if (typeName == "Ice.License.LicensableModules" && memberType == "System.Guid")
            {
                if (!iceModules.Contains(memberName))
                {
                    iceModules.Add(memberName);
                }
            }
            else if (typeName == "Ice.License.Edition" && memberType == "System.Guid")
            {
                if (!editions.Contains(memberName))
                {
                    editions.Add(memberName);
                }
            }
        }

        /// <summary>
        /// This takes all referenced items from this current assembly and any libraries
        /// and gets all the referenced items from those and consolidates them.
        /// </summary>
        public void ExplodeRefs()
        {
            assmDoc.ExplodeRefs(refDoc);
        }

        public void AddDialogRefs(List<string> dialogRefs)
        {
            assmDoc.AddDialogRefs(dialogRefs);
        }

        public List<string> GetDialogRefsForAssembly(string assmName)
        {
            return assmDoc.GetDialogRefsForAssembly(assmName);
        }

        /// <summary>
        /// Build a script used to register the list of adapters and BOs called from those adapters, that are required in order to deal with data related to a certain assembly
        /// </summary>
        /// <param name="datasetsDoc"></param>
        /// <param name="currentAssm">The name of the assembly in which we are building the scripts for class method references (adapter methods that were called + those BOs that are called by those adapter methods)</param>
        /// <param name="assemblyFolder">The path to the bin folder</param>
        public StringBuilder BuildAdapterRefScript(DatasetsRefDoc datasetsDoc, string currentAssm, string assemblyFolder)
        {
            return assmDoc.BuildAdapterRefScript(datasetsDoc, refDoc.GetDoc(), currentAssm, assemblyFolder);
        }

        /// <summary>
        /// Build a script used to register the list of attributes contained in the assemblies. (ie: Contract files with ClientRequiredAttribute
        /// </summary>
        /// <returns>StringBuilder</returns>
        public StringBuilder BuildClassAttributesScript()
        {
            return assmDoc.BuildClassAttributesScript();
        }
        /// <summary>
        /// Build a script used to register licensable modules
        /// </summary>
        /// <returns>StringBuilder</returns>
        public StringBuilder BuildModuleRefScript()
        {
            // Returns null when no licensing members were seen, so callers must check for null.
            if (modules.Count + iceModules.Count + editions.Count <= 0)
            {
                return null;
            }
            return assmDoc.BuildModuleRefScript(modules, iceModules, editions);
        }
        /// <summary>
        /// Returns the list of assemblies that have string references built into them (localization)
        /// </summary>
        public StringDictionary GetAdapterRefStrings()
        {
            return assmDoc.GetAdapterRefStrings();
        }
    }
}
