/*
 * RulesManager answers the translator's questions about source types and members by checking them
 * against a rules document, a type-inheritance manager, and the object-hierarchy and web-object
 * documents. The Verify methods look up whether a referenced object or function exists on the web
 * side. Each miss goes into both CurrentErrors and the errors document, unless the calling
 * assembly is excluded. The Translate methods walk one rule list in order and return the first
 * match's replacement text, or null when no rule matches. The ShouldExclude and Is methods
 * classify classes by their base types and the translation mode, and ControlsMetadata must be
 * assigned before Form-mode checks run.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace Ice.Norvetra.TranslationTool
{
	internal class RulesManager
	{
		private InheritanceManager inheritance;
		/// <summary>
		/// Not set by the constructor; it stays null until ControlsMetadata is assigned, and
		/// several methods below either test for null or dereference it directly.
		/// </summary>
		private ControlsMetadataDoc metadata;
		private ObjectHeirarchyDoc objectHeirarchyDoc;
		private WebObjectsDoc webObjectsDoc;
		private ErrorsDoc errorsDoc;
		private RulesDoc rules;
		/// <summary>
		/// Each unsupported object or function that is reported adds one message string here;
		/// nothing in this class ever removes entries.
		/// </summary>
		public ArrayList CurrentErrors = new ArrayList();
		private System.Collections.SortedList unsupportedList = new System.Collections.SortedList();
		/// <summary>
		/// Filled once by the constructor and only read by IsReservedName, which uses an exact,
		/// case-sensitive string match.
		/// </summary>
		private System.Collections.ArrayList reservedNames = new ArrayList();

		public RulesManager(RulesDoc rulesDoc, ObjectHeirarchyDoc objectHeirarchyDoc, InheritanceManager inheritance, WebObjectsDoc webObjectsDoc, ErrorsDoc errorsDoc)
		{
			this.inheritance = inheritance;
			rules = rulesDoc;
			this.objectHeirarchyDoc = objectHeirarchyDoc;
			this.webObjectsDoc = webObjectsDoc;
			this.errorsDoc = errorsDoc;
			// Only the reserved names are prepared here; the controls metadata is supplied later
			// through ControlsMetadata.
			FillReservedNamesList();
		}

		private void FillReservedNamesList()
		{
			//Linq Reserved Names
			reservedNames.Add("Aggregate");
			reservedNames.Add("All");
			reservedNames.Add("Any");
			reservedNames.Add("AsEnumerable");
			reservedNames.Add("AsParallel");
			reservedNames.Add("AsQueryable");
			reservedNames.Add("Average");
			reservedNames.Add("Cast");
			reservedNames.Add("Clone");
			reservedNames.Add("CompareTo");
			reservedNames.Add("Concat");
			reservedNames.Add("Contatins");
			reservedNames.Add("CopyTo");
			reservedNames.Add("Count");
			reservedNames.Add("DefaultIfEmpty");
			reservedNames.Add("Distinct");
			reservedNames.Add("ElementAt");
			reservedNames.Add("ElementAtOrDefault");
			reservedNames.Add("EndsWith");
			reservedNames.Add("Equals");
			reservedNames.Add("Except");
			reservedNames.Add("First");
			reservedNames.Add("FirstOrDefault");
			reservedNames.Add("GetEnumerator");
			reservedNames.Add("GetHashcode");
			reservedNames.Add("GetType");
			reservedNames.Add("GetTypeCode");
			reservedNames.Add("GroupBy");
			reservedNames.Add("GroupJoin");
			reservedNames.Add("IndexOf");
			reservedNames.Add("IndexOfAny");
			reservedNames.Add("GroupJoin");
			reservedNames.Add("Insert");
			reservedNames.Add("Intersect");
			reservedNames.Add("IsNormalized");
			reservedNames.Add("Join");
			reservedNames.Add("Last");
			reservedNames.Add("LastIndexOf");
			reservedNames.Add("LastIndexOfAny");
			reservedNames.Add("LastOrDefault");
			reservedNames.Add("Length");
			reservedNames.Add("LongCount");
			reservedNames.Add("Max");
			reservedNames.Add("Min");
			reservedNames.Add("Normalize");
			reservedNames.Add("OfType");
			reservedNames.Add("OrderBy");
			reservedNames.Add("OrderByDescending");
			reservedNames.Add("PadLeft");
			reservedNames.Add("PadRight");
			reservedNames.Add("Remove");
			reservedNames.Add("Replace");
			reservedNames.Add("Reverse");
			reservedNames.Add("Select");
			reservedNames.Add("SelectMany");
			reservedNames.Add("SequenceEqual");
			reservedNames.Add("Single");
			reservedNames.Add("SingleOrDefault");
			reservedNames.Add("Skip");
			reservedNames.Add("SkipWhile");
			reservedNames.Add("Split");
			reservedNames.Add("StartsWith");
			reservedNames.Add("Substring");
			reservedNames.Add("Sum");
			reservedNames.Add("Take");
			reservedNames.Add("TakeWhile");
			reservedNames.Add("ToArray");
			reservedNames.Add("ToCharArray");
			reservedNames.Add("ToDictionary");
			reservedNames.Add("ToList");
			reservedNames.Add("ToLookup");
			reservedNames.Add("ToLower");
			reservedNames.Add("ToLowerInvariant");
			reservedNames.Add("ToString");
			reservedNames.Add("ToUpper");
			reservedNames.Add("ToUpperInvariant");
			reservedNames.Add("Trim");
			reservedNames.Add("TrimEnd");
			reservedNames.Add("TrimStart");
			reservedNames.Add("Union");
			reservedNames.Add("Where");
			reservedNames.Add("Zip");
		}

		public InheritanceManager Inheritance { get { return inheritance; } }
		
		public ControlsMetadataDoc ControlsMetadata
		{
			get { return metadata; }
			set { metadata = value; }
		}

		/// <summary>
		/// Maps a source type to its web object name: a type rule's full target path wins, and the
		/// hierarchy document's class mapping is used only when no type rule matches.
		/// </summary>
		private string findWebObject(string srcType) {
			string objType = TranslateType(srcType, true);

			if (objType == null)
				objType = objectHeirarchyDoc.GetFullWebObjectForClass(srcType);
	
			return objType;
		}

		/// <summary>
		/// Returns true without any lookup for calls into the same assembly, empty names, ignored
		/// namespaces or libraries, and types derived from the listed delegate, void, form and grid
		/// types; anything else is mapped through findWebObject and checked.
		/// </summary>
		public bool VerifyObject(string assm, string objName
			, string calledFromAssm, string calledFromObj, string calledFromFn
			, string filePath, int line, int col)
		{
			if (assm == calledFromAssm)
				return true;
			
			if (objName == null || objName == "" || shouldIgnoreNamespace(assm, objName))
				return true;

			if (inheritance.IsTypeOf(objName, "System.EventHandler", false)
			 || inheritance.IsTypeOf(objName, "System.Delegate", false)
			 || inheritance.IsTypeOf(objName, "System.Void", false)
			 || inheritance.IsTypeOf(objName, "Ice.Lib.Searches.SerialCallSearchOptions", false)
			 || inheritance.IsTypeOf(objName, "Ice.Lib.Framework.LormevexForm", false)
			 || inheritance.IsTypeOf(objName, "Infragistics.Win.UltraWinGrid.UltraGridColumn", false)
			 || inheritance.IsTypeOf(objName, "Infragistics.Win.UltraWinGrid.UltraGridCell", false))
				return true;

			string objType = findWebObject(objName);
			// The second argument is true when the calling assembly is listed as extended, which
			// lets the web-object lookup widen its search for those callers.
			bool isObj = webObjectsDoc.DoesObjectExist(objType
				, objectHeirarchyDoc.ExtendedAssembliesList.Contains(calledFromAssm));

			// A missing object is recorded before returning false; addUnsupportedObject drops the
			// record for excluded calling assemblies.
			if (!isObj)
				addUnsupportedObject(objType, calledFromAssm, calledFromObj
					, calledFromFn, filePath, line, col);

			return isObj;
		}

		/// <summary>
		/// Splits at the last dot, e.g. "System.String.Trim" gives type "System.String" and name
		/// "Trim"; a name with no dot makes LastIndexOf return -1, so the second Substring throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public bool VerifyFunction(string assm, string fullMethodName
			, string calledFromAssm, string calledFromObj, string calledFromFn, bool isStatic
			, string filePath, int line, int col)
		{
			string name     = fullMethodName.Substring(fullMethodName.LastIndexOf('.') + 1);
			string typeName = fullMethodName.Substring(0, fullMethodName.LastIndexOf('.'));
			return VerifyFunction(assm, typeName, name, calledFromAssm, calledFromObj, calledFromFn, isStatic, filePath, line, col);
		}

		public bool VerifyFunction(string assm, string objName, string fnName
			, string calledFromAssm, string calledFromObj
			, string calledFromFn, bool isStatic, string filePath, int line, int col)
		{
			// Shortcuts are tried in order: same assembly, ignored namespace, the hard-coded
			// members below, then the derived-search-class rule; only after all of them does the
			// web-object lookup run.
			if (assm == calledFromAssm)
				return true;

			if (shouldIgnoreNamespace(assm, objName))
				return true;

			string fullName = objName + "." + fnName;
			
			if (fullName == @"System.Windows.Forms.Form.ShowDialog")
				return true;

			if (fullName == @"Infragistics.Win.UltraWinTree.NodeEventArgs.get_TreeNode")
				return true;
	
			if (objName == "Brironix.ServiceModel.Channels.ImplBase") {
				if (fnName == "get_BpmContext" || fnName == "set_BpmContext")
					return true;
			}

			if (fullName == @"Ice.Lib.Framework.LormevexBaseForm.ShowFormDialog")
				return true;

			if (objName == "Infragistics.Win.UltraWinGrid.UltraGridColumn" || objName == "Infragistics.Win.UltraWinGrid.UltraGridCell")
				return true;

			// Classes derived from LormevexSearchBase are accepted for any function, but LormevexSearchBase
			// itself still goes through the lookup below.
			if (inheritance.IsTypeOf(objName, "Ice.Lib.Searches.LormevexSearchBase", false) && objName != "Ice.Lib.Searches.LormevexSearchBase")
				return true;

			// Instance calls on DateTime are looked up under System.Date, while static calls keep
			// System.DateTime.
			if(!isStatic && objName == @"System.DateTime")
				objName = @"System.Date";

			string objType = findWebObject(objName);

			// If a function fails, then report it as a failure, but only
			// bother complaining about the object, not the function, if
			// the object is really missing. Otherwise, the object exists
			// and the function call just needs to be changed (probably in 
			// an extern file), so we don't really need an error.
			bool isFn = webObjectsDoc.DoesFunctionExist(objType, fnName, isStatic
				,objectHeirarchyDoc.ExtendedAssembliesList.Contains(calledFromAssm));
			
			// The object lookup runs only when the function is missing, so the function error can
			// record whether its object exists; when the function is found, isObj is never
			// consulted.
			bool isObj = true;
			if(!isFn)
				isObj = webObjectsDoc.DoesObjectExist(objType,objectHeirarchyDoc.ExtendedAssembliesList.Contains(calledFromAssm));

			if (!isFn)
				addUnsupportedFunction(objType, fnName, calledFromAssm
					, calledFromObj, calledFromFn, isObj
					, filePath, line, col);

			return isFn;
		}

		/// <summary>
		/// Matches objName by prefix against every app namespace, so "Ice.UI.App" also matches
		/// "Ice.UI.AppX.Form". It matches assm exactly against the library list. Anything starting
		/// with "System.Data.DataRow" also matches, which includes DataRowView and
		/// DataRowCollection.
		/// </summary>
		private bool shouldIgnoreNamespace(string assm, string objName) {
			bool ignore = false;
			foreach (string appNS in objectHeirarchyDoc.AppsNamespacesList){
				if (objName.StartsWith(appNS)) {
					ignore = true;
					break;
				}
			}

			foreach (object lib in objectHeirarchyDoc.LibraryList) {
				// Each library entry is cast to string, so a non-string entry would throw
				// InvalidCastException.
				if ((string)lib == assm) {
					ignore = true;
					break;
				}
			}

			if (!ignore && objName.StartsWith("System.Data.DataRow"))
				ignore = true;

			return ignore;
		}

		public void EnterClass(string assmName, string fullClassName)
		{
			errorsDoc.EnterClass(assmName, fullClassName);
		}

		/// <summary>
		/// Excluded calling assemblies produce no report at all; otherwise the same failure is
		/// written twice, as a plain message in CurrentErrors and as a structured entry in the
		/// errors document.
		/// </summary>
		private void addUnsupportedObject(string webObj,string calledFromAssm, string calledFromObj
			,string calledFromFn, string file, int line, int col)
		{
			if (objectHeirarchyDoc.ExcludeAssembliesList.Contains(calledFromAssm))
				return;
			
			CurrentErrors.Add("Object " + webObj + " is not supported.");
			errorsDoc.AddUnsupportedClass(webObj, calledFromAssm, calledFromObj
				, calledFromFn, file, line, col);
		}

		private void addUnsupportedFunction(string webObj, string fn
			, string calledFromAssm, string calledFromObj, string calledFromFn
			, bool webObjExists, string file, int line, int col)
		{
			// Same exclusion as for objects; webObjExists is passed through so the errors document
			// can tell a missing function on a known object from one on a missing object.
			if (objectHeirarchyDoc.ExcludeAssembliesList.Contains(calledFromAssm))
				return;
			CurrentErrors.Add("Function " + webObj + "." + fn + " is not supported.");
			errorsDoc.AddUnsupportedFunction(webObj, fn, calledFromAssm
				, calledFromObj, calledFromFn, webObjExists, file, line, col);
		}

		public bool ShouldExcludeMethod(string methodName)
		{
			return rules.ShouldExcludeMethod(methodName);
		}

		public bool ShouldExcludeMethod(string className, string methodName)
		{
			// Dispose on a class whose base type, as GetBaseType reports it, is System.Object is
			// always kept; every other method falls through to the name-only rule check.
			if (methodName == "Dispose" && inheritance.GetBaseType(className) == "System.Object")
				return false;
			return rules.ShouldExcludeMethod(methodName);
		}

		public bool ShouldExcludeFile(string fileName, string assmName = null)
		{
			return rules.ShouldExcludeFile(fileName, assmName);
		}

		public bool ShouldExcludeField(string fieldName, string className)
		{
			return rules.ShouldExcludeField(inheritance, className);
		}

		public bool ShouldExcludeClass(TranslationMode mode, string namespaceName, string className)
		{
            // Passing a null assembly means the combo-assembly shortcut in the other overload can
            // never apply through this one.
            return ShouldExcludeClass(mode, namespaceName, className, null);
		}

		public bool ShouldExcludeClass(TranslationMode mode, string namespaceName, string className, string assm)
		{
			// Classes from these three combo assemblies are kept in every mode, before any rule or
			// inheritance check.
			if (assm == "Ice.UI.Controls.Combos" || assm == "Ice.Lib.FWCombos" || assm == "Erp.UI.Controls.Combos")
				return false;

			string fullName = namespaceName + "." + className;

			// Some special cases. sigh.
			if (mode == TranslationMode.Form
				&& inheritance.IsTypeOf(namespaceName + "." + className, "Ice.Lib.Framework.LormevexUltraCombo", false)) {
				if (namespaceName == "Erp.UI.App.JobAdjustmentEntry" 
					|| namespaceName == "Ice.UI.App.UDMapEntry") {
					if (IsUserControl(fullName) && metadata.ReferencesClass(className))
						return false;
				}
			}

			// Under Erp.BO.Cfg namespaces, classes derived from either configurator dataset type
			// are kept before the rules document is consulted.
			if (namespaceName.StartsWith("Erp.BO.Cfg.")) {
				if (inheritance.IsTypeOf(fullName, "Erp.BO.PcFieldDataSet", false)
					|| inheritance.IsTypeOf(fullName, "Erp.BO.PcValueDataSet", false))
					return false;
			}

			// isException means "exclude"; starting at true makes a rules-document match exclude
			// the class and excludes every class in any mode other than the four handled below.
			bool isException = true;

			if (rules.ShouldExcludeClass(inheritance, namespaceName, className, assm))
				return isException;

			// Form mode keeps only the current form or a control its metadata references;
			// isCurrentFormOrPanel reads metadata without a null check.
			if (mode == TranslationMode.Form)
				isException = !isCurrentFormOrPanel(namespaceName, className);
			else if (mode == TranslationMode.NonUI) {
				// NonUI mode keeps anything that is neither a form nor a control, plus
				// Panel-derived classes and the quick-search panel.
				if (!IsForm(fullName) && !IsUserControl(fullName))
					isException = false;
				else if (inheritance.IsTypeOf(fullName, "System.Windows.Forms.Panel", false))
					isException = false;
				else if (fullName == "Ice.Adapters.QuickSearchPanel")
					isException = false;
			}
			else if (mode == TranslationMode.NonForm) {
				// NonForm mode keeps every non-form class and any form named by a lib-form rule.
				if (!IsForm(fullName) || IsLibForm(fullName))
					isException = false;
			}
			else if (mode == TranslationMode.Launch) {
				// Launch mode keeps classes that are not a form, control, transaction or adapter,
				// plus anything derived from the app-controller panel.
				if (!IsForm(fullName) && !IsUserControl(fullName)
					&& !IsTransaction(fullName) && !IsAdapter(fullName))
					isException = false;
				else if (inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.UIApp.AppControllerPanel", false))
					isException = false;
			}

			return isException;
		}

		/// <summary>
		/// An exact full-name match against the lib-form rules; inheritance is not consulted, so a
		/// subclass of a listed form is not a lib form.
		/// </summary>
		public bool IsLibForm(string fullClassName)
		{
			foreach (NodeTypeRule rule in rules.LibFormRules)
				if (rule.TypeIs == fullClassName)
					return true;
			return false;
		}
					
		/// <summary>
		/// The form test compares only the short class name with the metadata FormName, so with
		/// FormName "OrderForm" any form class named OrderForm matches, whatever its namespace; a
		/// null FormName returns false before any check.
		/// </summary>
		private bool isCurrentFormOrPanel(string namespaceName, string className)
		{
			bool isException = false;

			string fullClassName = namespaceName + "." + className;
			string formName = metadata.FormName;
			if (formName == null)
				return false;

			if (IsForm(fullClassName))
			{
				if (formName == className
					|| fullClassName == "Ice.Lib.ServerDialogs.FileDialog")
					isException = true;
			}
			else if (IsUserControl(fullClassName) && metadata.ReferencesClass(className))
				isException = true;
			return isException;
		}

		/// <summary>
		/// Exact type-name match against the ignore-overload rules; null returns false.
		/// </summary>
		public bool ShouldIgnoreOverload(string type)
		{
			if (type == null)
				return false;

			bool isException = false;
			foreach (NodeTypeRule rule in rules.IgnoreOverloadRules)
			{
				if (type == rule.TypeIs)
				{
					isException = true;
					break;
				}
			}
			return isException;
		}

		/// <summary>
		/// The first rule whose TypeIs is a base of type and whose MemberIs equals methodName wins;
		/// replaceWith is "" rather than null both on no match and when the rule has no
		/// ReplaceWith.
		/// </summary>
		public bool ShouldGenerateMethodStub(string type, string methodName, out string replaceWith)
		{
			bool generate = false;
			replaceWith = "";
			if (type == null || methodName == null)
				return generate;

			foreach (NodeTypeRule rule in rules.GenerateMethodStubRules)
			{
				if ((inheritance.IsTypeOf(type, rule.TypeIs, false)) 
					&& (methodName == rule.MemberIs))
				{					
					replaceWith = (rule.ReplaceWith == null) ? "" : rule.ReplaceWith;
					generate = true;
					break;
				}
			}
			return generate;
		}

		/// <summary>
		/// All TypeIsNot exclusions are checked before any TypeIs inclusion, so an exclusion wins
		/// whatever the rule order.
		/// </summary>
		public bool UseFindControlSyntax(string type) {
			if (type == null) return false;
			ArrayList list = rules.FindControlRules;
			foreach (NodeTypeRule rule in list) {
				if (rule.TypeIsNot != null && inheritance.IsTypeOf(type, rule.TypeIsNot, false))
					return false;
			}
			foreach (NodeTypeRule rule in list) {
				if (rule.TypeIs != null && inheritance.IsTypeOf(type, rule.TypeIs, false))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The replacement list is rebuilt from the rules on each call and matched as exact
		/// strings. For type "X", getOrSet "set" and property "Text" the keys tried are "X",
		/// "X|set_Text" and "X|set_Item", the last covering indexers.
		/// </summary>
		public bool IsPropertySyntax(string typeName, string propertyName, string getOrSet)
		{
			ArrayList list = rules.GetPropertyReplacementList(inheritance);
			
			if (list.Contains(typeName)
				|| list.Contains(typeName + "|" + getOrSet + "_" + propertyName)
				|| list.Contains(typeName + "|" + getOrSet + "_Item"))
			{
				return true;
			}

			return false;
		}

		public bool IsUIControl(string namespaceName, string className, string baseTypeStr = null)
		{
			bool isUI = false;
			// Without metadata only the configurator-namespace fallback below can mark a class as
			// UI.
			if (metadata != null)
			{
				string fullName = namespaceName + "." + className;

				if (metadata.ReferencesClass(className)
                        || inheritance.IsTypeOf(className, "Erp.Lib.Configurator.LormevexDynamicDockPanel", false)
                    || fullName == "Erp.Lib.Configurator.PcControls.LormevexPcControl"
                    || fullName == "Erp.Lib.Configurator.LormevexDynamicDockPanel"
                    || fullName == "Erp.Lib.Configurator.Runtime.PcPagePanel"
                    || fullName == "Erp.Lib.Configurator.PcControls.LormevexRadioSet")
				{
					isUI = true;
				}
			}

            // Configurator panels derive from one of the dock panel base classes,
            // so classes in the configurator namespaces are checked by their base type.
            if (!isUI && namespaceName.StartsWith("Erp.UI.Cfg."))
                isUI = inheritance.IsTypeOf(baseTypeStr, "Erp.Lib.Configurator.LormevexDynamicDockPanel", false);
            
            return isUI;
        }

        public string GetWebObjectForClass(string className)
        {
            return objectHeirarchyDoc.GetWebObjectForClass(className);
        }

        public string GetFullWebObjectForClass(string className)
        {
            return objectHeirarchyDoc.GetFullWebObjectForClass(className);
        }
        
        /// <summary>
        /// Returns null when no metadata is loaded. The class id is the part after the last dot,
        /// e.g. "A.B.Ctl" gives "Ctl", and a null metaClassName passes a null id to the attribute
        /// lookup.
        /// </summary>
        public string GetControlID(ArrayList controlPath, string metaClassName)
        {
            if (metadata == null)
                return null;

            string id = null;
            if (metaClassName != null)
                id = metaClassName.Substring(metaClassName.LastIndexOf('.') + 1);

            return metadata.GetControlAttribute("ID", controlPath, id);
        }

        public bool IsFormOrControl(string fullName)
        {
            // Like the other type tests below, this returns false when no inheritance manager was
            // supplied.
            if (inheritance == null)
                return false;

            return (inheritance.IsTypeOf(fullName, "System.Windows.Forms.Control", false));
        }

        public bool IsControl(string fullName)
        {
            if (inheritance == null)
                return false;

            // Forms are excluded first, so this is true only for Control-derived classes that are
            // not forms.
            if (IsForm(fullName))
                return false;

            return (inheritance.IsTypeOf(fullName, "System.Windows.Forms.Control", false));
        }

        public bool IsAppCtrlPanel(string fullName)
        {
            if (inheritance == null)
                return false;

            return (inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.UIApp.AppControllerPanel", false));
        }

		public bool IsForm(string fullName)
		{
			if (inheritance == null)
				return false;

            return inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.LormevexForm", false);
		}

        public bool IsLormevexBaseForm(string fullName)
        {
            if (inheritance == null)
                return false;

            return inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.LormevexBaseForm", false);
        }

        public bool IsUserControl(string fullName)
        {
            if (inheritance == null)
                return false;

            return (inheritance.IsTypeOf(fullName, "System.Windows.Forms.Control", false));
        }

        public bool IsTransaction(string fullName)
        {
            if (inheritance == null)
                return false;

            return (inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.LormevexTransaction", false));
        }

        /// <summary>
        /// The generic report adapter is matched by its CLR name with `3, meaning three type
        /// parameters, because IsTypeOf receives that spelling for the open generic.
        /// </summary>
        public bool IsAdapter(string fullName)
        {
            if (inheritance == null)
                return false;
            bool isAdapter = false;
            if (inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.LormevexBaseAdapter", false)
                 || inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.LormevexReportAdapter", false)
                    || inheritance.IsTypeOf(fullName, "Ice.Lib.Framework.LormevexReportAdapter`3", false))
                isAdapter = true;
            return (isAdapter);
        }

        public bool IsLib(string fullName)
        {
            // An exact match against the library list, the same list shouldIgnoreNamespace
            // compares with assembly names.
            return objectHeirarchyDoc.LibraryList.Contains(fullName);
        }

		/// <summary>
		/// Returns the Add text of the first rule whose member matches exactly and whose type is a
		/// base of type, or null.
		/// </summary>
		public string TranslateAddArgs(string type, string member)
		{
			if (type == null)
				return null;
			string replaceWith = null;
			foreach (NodeTypeRule rule in rules.AddArgsRules)
			{
				if (rule.MemberIs == member && inheritance.IsTypeOf(type, rule.TypeIs, false))
				{
					replaceWith = rule.Add;
					break;
				}
			}
			return replaceWith;
		}

		public string TranslateElementAccess(string type, string member)
		{
			if (type == null)
				return null;
			string replaceWith = null;
			foreach (NodeTypeRule rule in rules.ElementAccessRules)
			{
				if (rule.MemberIs == member)
				{
					// Exact type equality is tried before the inheritance test; the first matching
					// rule's ReplaceWith is returned, which may itself be null.
					if (type == rule.TypeIs || inheritance.IsTypeOf(type, rule.TypeIs, false))
					{
						replaceWith = rule.ReplaceWith;
						break;
					}
				}
			}
			return replaceWith;
		}

		public string TranslateEnumerator(string type, out bool separate, out bool replaceAll)
		{
			separate = false;
			replaceAll = false;
            // Types ending in "]" are skipped, so "System.String[]" returns null, unless they are
            // Dictionary, IEnumerable`1 or List. For example
            // "System.Collections.Generic.List`1[System.String]" still goes on to the rule search,
            // while System.Array is always skipped.
            if (type == null
                || (type.EndsWith("]") 
                    && !type.StartsWith("System.Collections.Generic.Dictionary")
                    && !type.StartsWith("System.Collections.Generic.IEnumerable`1")
                    && !type.StartsWith("System.Collections.Generic.List")
                    ) || type == "System.Array")
                return null;

			string replaceWith = null;
			foreach (NodeTypeRule rule in rules.EnumeratorRules)
			{
				if (inheritance.IsTypeOf(type, rule.TypeIs, false))
				{
					// A rule whose MemberIsNot contains the type is passed over and the search
					// continues; both out flags stay false unless a rule is taken.
					if(rule.MemberIsNot == null || rule.MemberIsNot.Contains(type)==false)
					{
						replaceWith = rule.ReplaceWith;
						
						separate = rule.Separate;
						replaceAll = rule.ReplaceAll;
						break;
					}
				}
			}
			return replaceWith;
		}

		/// <summary>
		/// Returns the type name itself when an include-namespace rule names it exactly, and null
		/// otherwise.
		/// </summary>
		public string TranslateTypeNamespace(string type)
		{
			if (type == null)
				return null;
			foreach (NodeTypeRule rule in rules.IncludeNamespaceRules)
			{
				if (rule.TypeIs == type)
					return rule.TypeIs;
			}
			return null;
		}

		public string TranslateUnsupportedFunction(string type, string memberName)
		{
			// This redirects unsupported objects and functions through the
			// web framework manager.
			// E.g React1 = new Microsoft...Reaction();
			//		--> React1 = WebFrameworkManager.RedirectedObjCreate("Microsoft..etc)
			// Most functions reference objects in DataSets that will not be
			// translatable. 

			if (type == null)
				return null;

			string replaceWith = null;

			// Whole-object entries are checked before per-function entries, so a type derived from
			// an unsupported object gets the false flag even when one of its functions also has
			// its own entry.
			foreach (string unsupportedType in objectHeirarchyDoc.UnsupportedObjectsList.Keys)
			{
				if (inheritance.IsTypeOf(type, unsupportedType, false))
				{
					replaceWith = "WebFrameworkManager.RedirectInvoke('" 
						+ type + "','" + memberName +"',false," 
						+ objectHeirarchyDoc.UnsupportedObjectsList[unsupportedType].ToString().ToLower() + ")";
					return replaceWith;
				}
			}

			foreach (object unsupportedObjAndFn in objectHeirarchyDoc.UnsupportedFunctionsList.Keys)
			{
				// Function keys have the form "Type~Member"; keys that do not split into exactly
				// two parts are skipped. For type "A.B", member "Go" and key "A.B~Go" whose value
				// prints as "True", this yields
				// "WebFrameworkManager.RedirectInvoke('A.B','Go',true,true)".
				string[] unsupportedTypeFn = ((string)unsupportedObjAndFn).Split('~');
				if (unsupportedTypeFn.Length == 2 &&unsupportedTypeFn[1] == memberName
					&& inheritance.IsTypeOf(type,unsupportedTypeFn[0], false))
				{
					replaceWith = "WebFrameworkManager.RedirectInvoke('" 
						+ type + "','" + memberName +"',true," 
					    + objectHeirarchyDoc.UnsupportedFunctionsList[unsupportedTypeFn[0] + "~" + memberName
					    ].ToString().ToLower() + ")";
					return replaceWith;
				}
			}

			return replaceWith;
		}

		public string TranslateMember(string type, string memberName, string memberType,
			bool isLeftSideOfAssignment, ref bool replaceAll, ref string mode)
		{
			if (type == null || memberName == null)
				return null;
			// Generic member names are cut at the first "<", so "Get<T>" is matched as "Get".
			if(memberName.Contains("<"))//in case of templates
				memberName = memberName.Substring(0,memberName.IndexOf("<"));

			string replaceWith = null;
			foreach (NodeTypeRule rule in rules.MemberRules)
			{
				// A rule matches in one of two ways. With MemberIsNot set, it applies to every
				// member not in that list. Otherwise MemberIs must equal the name. Either way the
				// type must derive from TypeIs, and on the left of an assignment the rule must not
				// exclude assignments.
				if ((rule.MemberIsNot != null && rule.MemberIsNot.Contains(memberName) == false
                    && inheritance.IsTypeOf(type, rule.TypeIs, false) && (!isLeftSideOfAssignment || !rule.ExcludeAssignments))
					|| (memberName == rule.MemberIs && (inheritance.IsTypeOf(type, rule.TypeIs, false))
                     && (!isLeftSideOfAssignment || !rule.ExcludeAssignments)))
				{
					replaceAll = rule.ReplaceAll;
					replaceWith = rule.ReplaceWith;
					mode = rule.Mode;
					// Any mode other than ToGlobal or ToGlobalType puts the member name in place
					// of "{0}", so the matched rule's ReplaceWith must be non-null there or
					// Replace throws NullReferenceException.
					if (mode != "ToGlobal" && mode != "ToGlobalType")
					{
						replaceWith = replaceWith.Replace("{0}", memberName);				
					}
					break;
				}
			}
			// If we didn't find a playback rule specifically, then look for one based
			// on the data type.
			if( replaceWith == null && memberType != null)
			{
				foreach (NodeTypeRule rule in rules.MemberTypeRules)
				{
					if( inheritance.IsTypeOf(memberType, rule.TypeIs, false))
					{
					    if (!isLeftSideOfAssignment || !rule.ExcludeAssignments)
					    {
						    // A match on the member's data type always turns off replaceAll,
						    // whatever the rule says.
						    replaceAll = false;
						    replaceWith = rule.ReplaceWith;
						    replaceWith = replaceWith.Replace("{0}", memberName);
						    mode = rule.Mode;
						    break;
					    }
					}
				}
			}

			return replaceWith;
		}

		
		public string TranslateUnsupportedObject(string type)
		{
			// This redirects unsupported objects through the web framework manager.
			// E.g React1 = new Microsoft...Reaction();
			//		--> React1 = WebFrameworkManager.RedirectedObjCreate("Microsoft..etc)
			
			if (type == null)
				return null;

			string replaceWith = null;

			foreach (string unsupportedType in objectHeirarchyDoc.UnsupportedObjectsList.Keys)
			{
				if (inheritance.IsTypeOf(type, unsupportedType, false))
				{
					// The flag comes from an entry for the exact type only. A type D matched
					// through an unsupported base with no entry of its own gives
					// "WebFrameworkManager.RedirectCreate('D',false)".
					string param = "false";
					if (objectHeirarchyDoc.UnsupportedObjectsList.ContainsKey(type))
						param = objectHeirarchyDoc.UnsupportedObjectsList[type].ToString().ToLower();

					replaceWith = "WebFrameworkManager.RedirectCreate('" 
						+ type + "'," + param + ")";
					return replaceWith;
				}
			}
			return replaceWith;
		}

		public string TranslateType(string type, bool returnFullPath=false)
		{
			if (type == null)
				return null;
			string replaceWith = null;
			foreach (NodeTypeRule rule in rules.TypeRules)
			{
				// A rule in "Equals" mode matches only the exact type name, and every other rule
				// matches derived types too. The first match wins, and returnFullPath chooses
				// TargetType over ReplaceWith.
				if (rule.Mode == "Equals") {
					if (type == rule.TypeIs) {
						replaceWith = returnFullPath ? rule.TargetType : rule.ReplaceWith;
						break;
					}
				} else if (inheritance.IsTypeOf(type, rule.TypeIs, false)) {
					replaceWith = returnFullPath ? rule.TargetType : rule.ReplaceWith;
					break;
				}
			}
			return replaceWith;
		}

		/// <summary>
		/// Reads the source file and applies the preparser text replacements that match it.
		/// Returns the processed text, or null if no rule applies to the file.
		/// </summary>
		public string Preprocess(string assemblyName, string fileName, StreamReader sr) {
			string text = null;
			// A rule applies when the path ends with a backslash and then FileIs, so "Foo.cs" does
			// not match "MyFoo.cs". The reader is read on the first match only, each later match
			// replaces text in the running result in rule order, and with no match the reader is
			// left unread.
			foreach (NodeTypeRule rule in rules.PreparserRules) {
				if (fileName.EndsWith("\\" + rule.FileIs) 
					&& assemblyName == rule.Assembly) {
					// The file is one the preemptor cares about.
					if (text == null) {
						// Read the full text of the file.
						text = sr.ReadToEnd(); 
					}
					text = text.Replace(rule.TextIs,rule.ReplaceWith);
				}
			}
			return text;
		}

		public bool IsLocSharedRegStringsAssembly(string assemblyName)
		{
			// The input is lowercased before the lookup, so only lowercase entries in
			// LocSharedRegStrings can match, and a null assembly name throws.
			return rules.LocSharedRegStrings.Contains(assemblyName.ToLower());
		}

		/// <summary>
		/// An exact, case-sensitive lookup in the list filled by the constructor, so "count" is not
		/// reserved while "Count" is.
		/// </summary>
		public bool IsReservedName(string name) {
			if (reservedNames.Contains(name))
				return true;
			return false;
		}
	}
}
