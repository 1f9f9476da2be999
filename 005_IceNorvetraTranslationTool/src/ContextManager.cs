using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DDW;
using DDW.Collections;

namespace Ice.Norvetra.TranslationTool
{
	/// <summary>
	/// Represents information concerning supported Control types
	/// </summary>
	public class ControlRefInfo
	{
		public string ParentClass;
		public string ControlName;
		public string ControlClassType;
		public string ControlID;

		/// <summary>
		/// Keeps only the last dotted segment of the parent and class type names, so "A.B.Form" is
		/// stored as "Form". A null input stays null. ControlID is never set here.
		/// </summary>
		public ControlRefInfo(string parentClass, string controlName, string controlClassType)
		{
			string parent = null;
			if (parentClass != null)
			{
				parent = parentClass.Substring(parentClass.LastIndexOf('.') + 1);
			}
			string classType = null;
			if (controlClassType != null)
			{
				classType = controlClassType.Substring(controlClassType.LastIndexOf('.') + 1);
			}

			this.ParentClass = parent;
			this.ControlName = controlName;
			this.ControlClassType = classType;
		}
	}

	/// <summary>
	/// Maintains the translators and their states.
	/// </summary>
	public class ContextManager
	{

        string assmName;
		BuildMode buildMode = BuildMode.Standard;
		string filePath = "";

		bool assigningControlVariable;
		Hashtable controlVariables = new Hashtable();
		ArrayList usingRefs = new ArrayList();
		ArrayList namespaceRefs = new ArrayList();
		ArrayList currentContextInstructions = new ArrayList();
		SortedList referencedDialogs = new SortedList();
		
			
		Hashtable currentClassMethods;
		string currentAdapterBOType;
		DDW.ClassNode currentClass;
		string currentClassFullName;
		string[] currentClassBaseClassNames;
		string currentClassGenName;
		string currentMethodName;
		string currentNamespaceName;
		string currentParentClassName;
		string currentParentClassGenName;
		string currentPropertyName;
		string currentPropertyType;
		string currentWebObject;

		bool isBaseAccessExpression;
		bool isAssemblyInitialized;
		bool staticFieldsMode;
		bool isLocalDecl;
		bool isForEach;
		bool isInitializeComponent;
		bool useFindControlSyntax;
		bool isLeftSideOfAssignment;
		int switchStatementDepth;
		int currentCaseIndex;
		string currentSwitchTest = "";
		string currentObjectInitializationType;
		NodeCollection<ExpressionNode> initializeComponentAssignments = new NodeCollection<ExpressionNode>();
		Dictionary<string, string> initComponentIDs = new Dictionary<string, string>();

        public int switchIndex;
		
		bool skipArgs;
		bool loadTransScripts;
		string currentObjCreationName;
		int numWebScheduleInfoObjs;

		string leftSideOfMemberAccessType;

		ArrayList memberStructs = new ArrayList();

        public ContextInstructions yieldBreakStatement;

        
        /// <summary>
        /// The mode is "D" for debug, "P" for production or "S" for standard. Any other value
        /// leaves the default of Standard.
        /// </summary>
        public ContextManager(string assmName, string mode)
        {
            AssemblyName = assmName;

            if (mode == "D")
            {
                this.CurrentBuildMode = BuildMode.Debug;
            }
            else if (mode == "P")
            {
                this.CurrentBuildMode = BuildMode.Production;
            }
            else if (mode == "S")
            {
                this.CurrentBuildMode = BuildMode.Standard;
            }

            customCode = false;
                
        }

		private string toSource(PrimaryExpression expr)
		{
			StringBuilder sb = new StringBuilder();
			expr.ToSource(sb);
			return sb.ToString();
		}

		// Property to set/retrieve the assembly currently being translated
		public string AssemblyName
		{
			get
			{
				return this.assmName;
			}
			set
			{
				this.assmName = _fixCase(value);
			}
		}

		/// <summary>
		/// Restores the canonical casing of known namespace prefixes, so "erp.ui.Foo" becomes
		/// "Erp.UI.Foo". The "*" in the Csf entries is compared literally, not as a wildcard.
		/// </summary>
		private string _fixCase(string val)
		{
			if (val == null)
				return null;
			string[] startsWithList = new string[]
			{ "Ice.UI.", "Ice.Adapters.", "Ice.UIProc.", "Ice.UIRpt.", "Erp.UI.", "Erp.Adapters.", "Erp.UIProc.", "Erp.UIRpt.", "Csf*.UI.", "Csf*.Adapters.", "Csf*.UIProc.", "Csf*.UIRpt." };
			foreach (string startsWith in startsWithList)
			{
				// A name that already has the exact casing is left unchanged. Only the prefix is
				// rewritten; the rest keeps its casing.
				if (val.ToLower().StartsWith(startsWith.ToLower()) && !val.StartsWith(startsWith))
					val = startsWith + val.Substring(startsWith.Length);
			}
			return val;
		}


		// Property to set/retrieve the current build mode
		public BuildMode CurrentBuildMode
		{
			get
			{
				return this.buildMode;
			}
			set
			{
				this.buildMode = value;
			}
		}


		// Returns the source form path for the file being translated
		public string CurrentFilePath
		{
			get
			{
				return this.filePath;
			}
			set
			{
				this.filePath = value;
			}
		}

		// Property to set/retrieve a flag that indicates whether the left-side of an assignment expression
		// is being evaluted for a variable that represents a control on the dialog
		public bool AssigningControlVariable
		{
			get
			{
				return this.assigningControlVariable;
			}
			set
			{
				this.assigningControlVariable = value;
			}
		}

		// List of control variable references that were encountered during translation. This
		// information is not possible to gather from conversion side since there is no guarantee
		// that the controls are loaded and initialized.  The variable name is the key.
		public Hashtable ControlVariables
		{
			get
			{
				return this.controlVariables;
			}
		}


		/// <summary>
		/// For a member access, the right-hand name is keyed under the left side's type. Otherwise
		/// a class member is keyed under the current class.
		/// </summary>
		public void AddControlVariable(DDW.ExpressionNode expr, string controlID)
		{
			if (expr is MemberAccessExpression)
			{
				MemberAccessExpression ma = (DDW.MemberAccessExpression)expr;

				string name = toSource((PrimaryExpression)ma.Right);
				this.AddControlVariable(name, ma.Left.TypeInfo.TypeName,
					controlID, !ma.TypeInfo.IsClassMember);
				return;
			}
            
			string parentType = null;
			if (expr.TypeInfo.IsClassMember)
			{
				parentType = this.CurrentClassFullName;
			}

			string variableName = toSource((PrimaryExpression)expr);
			this.AddControlVariable(variableName, parentType, controlID, 
			  !expr.TypeInfo.IsClassMember);
		}

		/// <summary>
		/// Local variables are keyed by name only, and members by "ShortParent.name". The first
		/// registration of a key wins; later duplicates are ignored.
		/// </summary>
		public void AddControlVariable(string name, string parentType, string controlID, bool isLocal)
		{
			if (parentType != null)
			{
				parentType = parentType.Substring(parentType.LastIndexOf(".") + 1);
			}

			string key = "";
			if (isLocal)
			{
				key = name;
			}
			else
			{
				// A null parentType gives a key of ".name".
				key = parentType + "." + name;
			}

			if (!this.controlVariables.Contains(key))
			{
				this.controlVariables.Add(key, new ControlVariable(name, parentType, controlID, isLocal));
			}
		}


		// Method to clear local control variable refs at the end of the method
		public void ClearLocalControlVariables()
		{
			// Keys are collected first and removed afterwards, because removing entries from a
			// Hashtable while enumerating it throws.
			ArrayList list = new ArrayList();

			IDictionaryEnumerator iter = this.controlVariables.GetEnumerator();
			while (iter.MoveNext())
			{
				if (((ControlVariable)iter.Value).IsLocal == true)
				{
					list.Add(iter.Key);
				}
			}

			IEnumerator iter2 = list.GetEnumerator();
			while (iter2.MoveNext())
			{
				this.controlVariables.Remove(iter2.Current);
			}
		}


		// List of type references in the form of using-directives. The namespace name is the key.
		public ArrayList UsingRefs
		{
			get
			{
				return this.usingRefs;
			}
		}

		// Method to add an entry to the using list
		public void AddUsingRef(DDW.PrimaryExpression expr)
		{
			StringBuilder sb = new StringBuilder();
			expr.ToSource(sb);
			string name = sb.ToString();

			if (!this.usingRefs.Contains(name))
			{
				this.usingRefs.Add(name);
			}
		}

		// Method to detect if an using reference is already registered
		public bool HasUsingRef(DDW.PrimaryExpression expr)
		{
			StringBuilder sb = new StringBuilder();
			expr.ToSource(sb);
			string name = sb.ToString();

			return this.usingRefs.Contains(name);
		}

		// List of type references in the form of namespace declarations in the code. The namespace name is the key.
		public ArrayList NamespaceRefs
		{
			get
			{
				return this.namespaceRefs;
			}
		}

		// Method to add an entry to the namespace list
		public void AddNamespaceRef(DDW.PrimaryExpression expr)
		{
			StringBuilder sb = new StringBuilder();
			expr.ToSource(sb);
			string name = sb.ToString();

			if (!this.namespaceRefs.Contains(name))
			{
				this.namespaceRefs.Add(name);
			}
		}

		// Method to detect if an namespace reference is already registered
		public bool HasNamespaceRef(DDW.PrimaryExpression expr)
		{
			StringBuilder sb = new StringBuilder();
			expr.ToSource(sb);
			string name = sb.ToString();

			return this.namespaceRefs.Contains(name);
		}


		// Property to get/set collection of ContextInstructions for current context 
		public ArrayList CurrentContextInstructions
		{
			get
			{
				return this.currentContextInstructions;
			}
			set
			{
				this.currentContextInstructions = value;
			}
		}

		// Method to create a new set of ContextInstructions and register them with
		// MethodContext. 
		public ContextInstructions AddContextInstructions(string insertLocation, string statementType, 
			StringBuilder scriptToInsert, bool autoRemove)
		{
			ContextInstructions instructions = new ContextInstructions(insertLocation, statementType, 
				scriptToInsert, autoRemove);
			this.currentContextInstructions.Add(instructions);

			return instructions;

		}

		// Method to remove ContextInstructions after they have been injected into the translation
		public void RemoveContextInstructions(ContextInstructions instructions)
		{
			if (this.currentContextInstructions.Contains(instructions))
			{
				this.currentContextInstructions.Remove(instructions);
			}
		}

		// List of dialogs the current context references
		public SortedList ReferencedDialogs
		{
			get
			{
				return this.referencedDialogs;
			}
			set
			{
				this.referencedDialogs = value;
			}
		}

		// Adds a dialog to the list of dialogs that need to be loaded at runtime (deferred)
		public void AddDialogReference(string formName, string assmName, string refType, string refName, bool isCreated)
		{
			AddDialogReference(formName, assmName, refType, refName, isCreated, null);
		}
		/// <summary>
		/// Records a dialog and the members the script touches on it. Base and generic form types
		/// are skipped. formName must not be null.
		/// </summary>
		public void AddDialogReference(string formName, string assmName, string refType, string refName, bool isCreated, string datasetType)
		{
			string shortName = formName.Substring(formName.LastIndexOf('.') + 1);
			if (shortName == "LormevexBaseForm" || shortName == "LormevexForm" || shortName == "LormevexSearchBase" ||
				shortName == "BasicSearchForm" || shortName == "FileDialog")
				return;

			FormReferences formRefs;
			if (!this.referencedDialogs.Contains(formName))
			{
				formRefs = new FormReferences();
				formRefs.AssemblyName = assmName;
				formRefs.FullTypeName = formName;
				formRefs.IsCreated = isCreated;
				this.referencedDialogs.Add(formName, formRefs);
			}
			else
			{
				formRefs = ((FormReferences)this.referencedDialogs[formName]);
				// IsCreated only moves from false to true; a later reference without creation does
				// not clear it.
				if (isCreated)
				{
					formRefs.IsCreated = isCreated;
				}
			}

			if (refType != null)
			{
				if (refType == "property")
				{
					// Dataset properties are stored as "name|type", for example "ds|OrderDataSet",
					// which the web client matches during initialization.
					if (datasetType != null && datasetType.EndsWith("DataSet"))
						refName = refName + "|" + datasetType;
					if (!formRefs.Properties.Contains(refName))
					{
						formRefs.Properties.Add(refName);
					}
				}
				else if (refType == "field")
				{
					if (!formRefs.Fields.Contains(refName))
					{
						formRefs.Fields.Add(refName);
					}
				}
				else if (refType == "method")
				{
					// Show, dispose and dialog calls are not recorded as method references.
					if (refName != "ShowDialog" && refName != "Show" && refName != "Dispose" && refName != "ShowPseudoModal" && !formRefs.Methods.Contains(refName))
					{
						formRefs.Methods.Add(refName);
					}
				}
				else if (refType == "control")
				{
					if (!formRefs.Controls.Contains(refName))
					{
						formRefs.Controls.Add(refName);
					}
				}
			}
		}


		//
		// The following section contain properties and list which hold context
		// information about the code being translated.
		//

		// Type information for the methods in the current class being translated. The method name is the key.
		public Hashtable CurrentClassMethods
		{
			get
			{
				return this.currentClassMethods;
			}
			set
			{
				this.currentClassMethods = value;
			}
		}

		// Property to set/retrieve the name of the the current BO class in the Adapter 
		public string CurrentAdapterBOType
		{
			get
			{
				return this.currentAdapterBOType;
			}
			set
			{
				this.currentAdapterBOType = value;
			}
		}

		// Property to set/retrieve the current class being translated
		public DDW.ClassNode CurrentClass
		{
			get
			{
				return this.currentClass;
			}
			set
			{
				this.currentClass = value;
			}
		}

		// Property to set/retrieve the current class being translated
		public string CurrentClassFullName
		{
			get
			{
				return this.currentClassFullName;
			}
			set
			{
				this.currentClassFullName = value;
			}
		}

		public string[] CurrentClassBaseClassNames
		{
			get
			{
				return this.currentClassBaseClassNames;
			}
			set
			{
				this.currentClassBaseClassNames = value;
			}
		}

		public string CurrentClassGenName
		{
			get
			{
				return this.currentClassGenName;
			}
			set
			{
				this.currentClassGenName = value;
			}
		}

		// Property to set/retrieve the name of the method being translated
		public string CurrentMethodName
		{
			get
			{
				return this.currentMethodName;
			}
			set
			{
				this.currentMethodName = value;
			}
		}

		// Property to set/retrieve the name of the namesapce being translated
		public string CurrentNamespaceName
		{
			get
			{
				return this.currentNamespaceName;
			}
			set
			{
				this.currentNamespaceName = value;
			}
		}

		// Property to set/retrieve the full name of the parent class currently being translated
		public string CurrentParentClassName
		{
			get
			{
				return this.currentParentClassName;
			}
			set
			{
				this.currentParentClassName = value;
			}
		}

		public string CurrentParentClassGenName
		{
			get
			{
				return this.currentParentClassGenName;
			}
			set
			{
				this.currentParentClassGenName = value;
			}
		}

		// Property to set/retrieve the name of the property being translated
		public string CurrentPropertyName
		{
			get
			{
				return this.currentPropertyName;
			}
			set
			{
				this.currentPropertyName = value;
			}
		}

		// Property to set/retrieve the type of the property being translated
		public string CurrentPropertyType
		{
			get
			{
				return this.currentPropertyType;
			}
			set
			{
				this.currentPropertyType = value;
			}
		}

		// Property to set/retrieve the name of the web object currently being translated
		public string CurrentWebObject
		{
			get
			{
				return this.currentWebObject;
			}
			set
			{
				this.currentWebObject = value;
			}
		}


		// Class level collection of expressions within the InitializeComponents
		// method.  The assignments are used to declare and associate control variables
		// with their control IDs and create FindControl calls.
		public NodeCollection<ExpressionNode> InitializeComponentAssignments
		{
			get
			{
				return this.initializeComponentAssignments;
			}
			set
			{
				this.initializeComponentAssignments = value;
			}
		}

		public Dictionary<string, string> InitComponentIDs
		{
			get
			{
				return this.initComponentIDs;
			}
			set
			{
				this.initComponentIDs = value;
			}
		}

		// Property to set/retrieve a flag that indicates whether the current node
		// is a MemberAccessExpression child and its left side is a
		// BaseAccessExpression
		public bool IsBaseAccessExpression
		{
			get
			{
				return this.isBaseAccessExpression;
			}
			set
			{
				this.isBaseAccessExpression = value;
			}
		}

		// Property to set/retrieve a flag that indicates whether the InitializeAssembly function is defined, and the
		// class is a derivative of a Form or WebForm and indeed contains an InitializeAssembly function.
		public bool IsAssemblyInitialized
		{
			get
			{
				return this.isAssemblyInitialized;
			}
			set
			{
				this.isAssemblyInitialized = value;
			}
		}	

		// Property to set/retrieve a flag that indicates whether the current node
		// should use the N taTypes.Static.Fields syntax for member access
		// types are being translated
		public bool IsStaticFieldsMode
		{
			get
			{
				return this.staticFieldsMode;
			}
			set
			{
				this.staticFieldsMode = value;
			}
		}

		// Property to set/retrieve a flag that indicates whether the node
		// is a LocalDeclaration
		public bool IsLocalDeclaration
		{
			get
			{
				return this.isLocalDecl;
			}
			set
			{
				this.isLocalDecl = value;
			}
		}

		public bool IsForEach
		{
			get
			{
				return this.isForEach;
			}
			set
			{
				this.isForEach = value;
			}
		}


		// Property to set/retrieve a flag that indicates whether the node
		// is within the InitializeComponent method
		public bool IsInitializeComponent
		{
			get
			{
				return this.isInitializeComponent;
			}
			set
			{
				this.isInitializeComponent = value;
			}
		}

		// Property to set/retrieve a flag that indicates whether the FindControl Syntax
		// is being used
		public bool UseFindControlSyntax
		{
			get
			{
				return this.useFindControlSyntax;
			}
			set
			{
				this.useFindControlSyntax = value;
			}
		}

		// Property to set/retrieve a flag that indicates whether the node
		// is the left side of an assignment expressions
		public bool IsLeftSideOfAssignment
		{
			get
			{
				return this.isLeftSideOfAssignment;
			}
			set
			{
				this.isLeftSideOfAssignment = value;
			}
		}


		public int SwitchStatementDepth
		{
			get
			{
				return switchStatementDepth;
			}
			set
			{
				switchStatementDepth = value;
			}
		}

		public int CurrentCaseIndex
		{
			get
			{
				return currentCaseIndex;
			}
			set
			{
				currentCaseIndex = value;
			}
		}

		/// <summary>
		/// Returns the test expression of the closest switch statement ahead.
		/// </summary>
		public string CurrentSwitchTest
		{
			get { return currentSwitchTest; }
			set { currentSwitchTest = value; }
		}


		// Property to set/retrieve the current object type for an object initialization expression
		public string CurrentObjectInitializationType
		{
			get
			{
				return this.currentObjectInitializationType;
			}
			set
			{
				this.currentObjectInitializationType = value;
			}
		}

		// Property to set/retrieve the index used to declare temporary switch statement variables
		public int SwitchIndex
		{
			get
			{
				return this.switchIndex;
			}
			set
			{
				this.switchIndex = value;
			}
		}

		//Property to determine if to skip visiting the argument list in 
		// an invocation expression
		public bool SkipArgs
		{
			get
			{
				return this.skipArgs;
			}
			set
			{
				this.skipArgs = value;
			}
		}

        //Property to enable Load Trans Scripts
		public bool LoadTransScripts
		{
			get
			{
				return this.loadTransScripts;
			}
			set
			{
				this.loadTransScripts = value;
			}
		}


		//Property Set/Get the current Object Creation Expression Name
		public string CurrentObjCreationName
		{
			get
			{
				return this.currentObjCreationName;
			}
			set
			{
				this.currentObjCreationName = value;
			}
		}

		//Property Set/Get the Number of times we need to generate a WebScheduleInfo instance
		public int NumWebScheduleInfoObjs
		{
			get
			{
				return this.numWebScheduleInfoObjs;
			}
			set
			{
				this.numWebScheduleInfoObjs = value;
			}
		}

		// Property to track MemberAccess Structures that should not be inverted.
		public ArrayList MemberStructs
		{
			get
			{
				return this.memberStructs;
			}
		}

		//Property Set/Get the left side type of a member access expr
		public string LeftSideOfMemberAccessType
		{
			get
			{
				return this.leftSideOfMemberAccessType;
			}
			set
			{
				this.leftSideOfMemberAccessType = value;
			}
		}

        //Property Set/Get the if the current file in translation is a Custom Code file or an MCC standard source file 
        bool customCode;
        public bool IsCustomCode
        {
            get
            {
                return this.customCode;
            }
            set
            {
                this.customCode = value;
            }
        }

        //Property Set/Get the custom layer extension name of a .cs sourcefile.
        string customLayerExt;
        public string CustomLayerExt
        {
            get
            {
                return this.customLayerExt;
            }
            set
            {
                this.customLayerExt = value;
            }
        }


        public ArrayList GlobalCustomClassVariables;
        public ArrayList UsedCustomClassVariables;
    }

	/// <summary>
	/// Instructions created by visitors to a node during traversal.  They are created
	/// whenever additional code need to be inserted or injected into the method being
	/// currently translated.  The additional instructions may be mandatory in order
	/// to handle certain context during runtime execution or to simply reference a
	/// dialog that needs to be load for the overall translation as part of the
	/// framework libraries.
	/// </summary>
	public class ContextInstructions
	{
		/// <summary>
		/// Expected values are "BeforeReturnStat" and "BeforeCurrentStatement".
		/// </summary>
		public string InsertLocation;
		public string StatementType;
		public System.Text.StringBuilder ScriptToInsert;
		public bool AutomaticRemove;

		/// <summary>
		/// Constructs an set of ContextInstructions
		/// </summary>
		/// <param name="insertLocation">location where instructions will be injected. i.e. "BeforeReturnStat", "BeforeCurrentStatement"</param>
		/// <param name="statementType">type of the statement to inject before. i.e. "ReturnStatement", "ExpressionStatement"</param>
		/// <param name="scriptToInsert">script that will be inject</param>
		/// <param name="autoRemove">indicates if ContextInstructions should be remove after injection</param>
		public ContextInstructions(string insertLocation, string statementType, 
			StringBuilder scriptToInsert, bool autoRemove)
		{
			this.InsertLocation = insertLocation;
			this.StatementType = statementType;
			this.ScriptToInsert = scriptToInsert;
			this.AutomaticRemove = autoRemove;
		}
	}

	
	
	
	/// <summary>
	/// Represents structure to track references to dialogs
	/// </summary>
	public class FormReferences
	{
		//holds Property, Field, or Control
		//Property or Field name is 'value|type'
		//Type will be null if not a dataset
		//These are matched up by the web client during js initialization
		public ArrayList Fields = new ArrayList();

		//holds Method
		public ArrayList Methods = new ArrayList();

		//holds Property, holds Datasets as well
		public ArrayList Properties = new ArrayList();

		//holds Control.  A Control is any dataview object, label, or button
		public ArrayList Controls = new ArrayList();

		public bool IsCreated;
		public string AssemblyName = "";
		public string FullTypeName = "";

		public FormReferences() { }
	}


	/// <summary>
	/// Represents information about control variable, used
	/// for genreration control id and relative finalization code
	/// </summary>
	public class ControlVariable
	{
		public string Name;
		public string ParentType;
		public string ControlID;
		public bool IsLocal;

		/// <summary>
		/// Plain data holder; no checks are made on the values.
		/// </summary>
		public ControlVariable(string name, string parentType, string controlID,
			bool isLocal)
		{
			this.Name = name;
			this.ParentType = parentType;
			this.ControlID = controlID;
			this.IsLocal = isLocal;
		}
	}
}
