/*
 * Translates the C# source of a client assembly, or one form's custom-code snippet, into
 * JavaScript files under the virtual directory's script folder. One constructor reads a classic or
 * SDK-style project file to collect source paths, assembly references and aliases. The other takes
 * an assembly name plus the custom form's code, variables and foreign-key view data. Each
 * translate path builds the same helpers (type visitor, rules, object hierarchy, web objects,
 * errors, references manager, dialog-reference visitor and class repository), parses every source,
 * then runs a type pass, a first dialog pass and a second dialog pass. TranslateCode then writes
 * the form, launch, library, adapter-reference and include scripts and saves the reference and
 * error documents; the custom-code path writes one CtrlsRules.js itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

using System.IO;
using System.Text;

using System.Collections.Specialized;

using DDW;
using DDW.Collections;

using Ice.Norvetra;

using Ice.Tool;
using Ice.Lib.Framework;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// An instance is built for one translation and carries its state between calls: projectFiles
    /// and sourcePath are filled by the project constructor, and the rules document is created
    /// lazily on first use. The project readers also clear and refill the static TypeInformation
    /// reference and alias lists, so any other engine in the same process sees those lists change.
    /// </summary>
    class TranslationEngine
    {
        /// <summary>
        /// Both constructors overwrite this default with their mode argument, and every
        /// ContextManager created by the translate methods receives it.
        /// </summary>
        private string buildMode = "S";
        private string assemblyFolder;
        private string vdirFolder;

        private string assemblyName;

        private Assembly customAssembly;
        /// <summary>
        /// Set only by the custom-code constructor once the trailing retriever-combo list has been
        /// removed. WriteInitGlobalVarsMethod reads these entries back through
        /// context.GlobalCustomClassVariables and emits adapter registrations only for entries that
        /// contain "oTrans_".
        /// </summary>
        private ArrayList customClassVars;         // customFormParameters
        private ArrayList lormevexRetrieverCombos;
        /// <summary>
        /// Each element is a string[]: index 0 names the entry kind, index 1 is the column key, and
        /// the remaining items are "Name=Value" pairs. WriteInitGlobalVarsMethod walks these
        /// entries in order and relies on SubTableDataView entries sitting directly after the
        /// foreign key entry they belong to.
        /// </summary>
        private ArrayList foreignKeyDVs;

        /// <summary>
        /// Filled with full source paths by extractProjectFileInfo or extractSdkProjectFileInfo. It
        /// is read only by TranslateProject(StringBuilder), so that overload produces nothing
        /// useful unless the project constructor was used.
        /// </summary>
        private ArrayList projectFiles = new ArrayList();

		private SortedList classList = new SortedList();
        private SortedList formClassList = new SortedList();

		/// <summary>
		/// Assigned only in TranslateProject(StringBuilder), before TranslateCode runs.
		/// registerAttachmentMethods reads assembly-level attributes from this field, so the
		/// attachment maps depend on that overload having set it.
		/// </summary>
		private Assembly currentAssembly = null;

        /// <summary>
        /// Static, so it is shared by every engine in the process. TranslateProject(Dictionary)
        /// replaces it only when a non-null Sender is passed, which leaves an earlier sender in
        /// place otherwise.
        /// </summary>
        public static Ice.Lib.Framework.ILaunch SenderObj;

        private string customCode = "";
        private string customLayerExt;
        private bool strictVersionCheck;
        /// <summary>
        /// Cache behind MyToolFrameworkVersion; it stays null until that property is first read.
        /// </summary>
        private static string _myToolFrameworkVersion = null;
        private string customFormName = "";
        /// <summary>
        /// Grandparent folder of the project file, set by extractProjectFileInfo. Both
        /// TranslateProject overloads strip it from each file path before registering the file, so
        /// stored paths are relative. Example: project X:\a\b\c\P.csproj gives sourcePath X:\a, and
        /// file X:\a\b\c\F.cs is registered as \b\c\F.cs.
        /// </summary>
        private string sourcePath = "";
        /// <summary>
        /// In TranslateCode, an assembly with this name takes the form branch even when it is
        /// listed in the hierarchy's library list.
        /// </summary>
        private string quickShipLib = "Erp.UI.QuickShipLib";
        /// <summary>
        /// Set by the project constructor before the project file is read, because the
        /// reference-loading block in both project readers checks it. It stays false for the
        /// custom-code constructor.
        /// </summary>
        public bool LoadReferencesFromProject { get; private set; }

        /// <summary>
        /// When true, InitializeGlobalVariables is written as a member of the Script object itself
        /// and addressed by class name. When false, it is written on the prototype and addressed
        /// through this.
        /// </summary>
        private bool staticScriptClass = false;
        /// <summary>
        /// Recorded by TranslateProject(Dictionary); TranslateCode checks it to decide whether the
        /// library script passes through minifyScript.
        /// </summary>
        private bool isConfigController;


        //
        // Constructor
        //
        public TranslationEngine
        (
            string projectPathOrAssemblyName,
            bool isProject,
            string assemblyFolder,
            string vdirFolder,
            string mode,
            bool strictVersionCheck
        )
        {
            // vdirFolder must be assigned before RulesDocument is read below, because the lazily
            // built RulesDoc is created from it on first access.
            this.assemblyFolder = assemblyFolder;
            this.vdirFolder = vdirFolder;
            this.buildMode = mode;
            this.strictVersionCheck = strictVersionCheck;

            // LoadReferencesFromProject is set from the rules document first, because
            // extractProjectFileInfo reads it while filling TypeInformation.AssemblyReferences.
            // Swapping the two lines would leave the references unloaded. When the project path
            // does not exist, extractProjectFileInfo returns at once, which leaves assemblyName
            // null and projectFiles empty.
            if (isProject)
            {
                string projName = Path.GetFileName(projectPathOrAssemblyName);
                this.LoadReferencesFromProject = this.RulesDocument.ShouldLoadReferencesFromProject(projName);
                extractProjectFileInfo(projectPathOrAssemblyName);
            }
            else
            {
                // Without a project, the argument is taken as the assembly name; _fixCase only
                // normalises the case of a known prefix.
                this.assemblyName = this._fixCase(projectPathOrAssemblyName);
            }
        }

        /// <summary>
        /// Builds an engine for one form's custom code. The assembly is the form's compiled
        /// assembly, code is the custom source, variables ends with the retriever-combo list, and
        /// classExtension becomes the suffix of the generated Script class name. Callers must pass
        /// at least one element in variables, because its last index is read unconditionally.
        /// </summary>
        public TranslationEngine
        (
            Assembly assembly,
            string assemblyName,
            string vdirFolder,
            string formName,
            string code,
            string mode,
            ArrayList variables,
            string classExtension,
            ArrayList foreignKeyDVs,
            bool staticScriptClass
        )
        {
            // No assembly folder exists in this mode. Localization and adapter-reference calls
            // that take assemblyFolder are only reached from TranslateCode, which this
            // constructor's path does not use.
            this.assemblyFolder = "";
            this.vdirFolder = vdirFolder;
            this.buildMode = mode;
            this.customAssembly = assembly;
            this.customCode = code;
            this.customFormName = formName;
            this.lormevexRetrieverCombos = null;
            this.strictVersionCheck = false;

            // The last element of variables is an ArrayList of retriever combo names and is
            // removed before the rest become custom class variables; an empty list is still
            // removed but leaves lormevexRetrieverCombos null, so no GetRetrieverCombo lines are
            // written.
            ArrayList retrieverCombos = variables[variables.Count - 1] as ArrayList;
            if (retrieverCombos != null)
            {
                // Organize variable list
                if (retrieverCombos.Count > 0)
                {
                    lormevexRetrieverCombos = retrieverCombos;
                }
                variables.RemoveAt(variables.Count - 1);
            }
            // Whatever remains in variables after the combo list is removed becomes the declared
            // custom class variables. The list object is kept by reference, not copied.
            this.customClassVars = variables;
            this.foreignKeyDVs = foreignKeyDVs;
            this.assemblyName = this._fixCase(assemblyName);
            this.customLayerExt = classExtension;
            this.staticScriptClass = staticScriptClass;
        }

		/// <summary>
		/// Translates the custom code into &lt;form&gt;CtrlsRules.js under script\&lt;assembly&gt;.
		/// The source is cleaned of stray characters, parsed through the rules preprocessor and
		/// given both dialog passes. The non-form classes are written first, then
		/// InitializeGlobalVariables, the datasets and the referenced forms. Nothing is written
		/// when no controls metadata exists for customFormName.
		/// </summary>
		public void TranslateCustomCode(ILaunch Sender)
		{
            if (Sender != null)
                Ice.Norvetra.NORVETRAFileTransfer.SenderObj = Sender;

            // For assemblies whose name starts with Ice.UI.App, the custom assembly location
            // reported for the sender's session is added as a load hint before any types are
            // resolved.
            if (this.assemblyName.StartsWith("Ice.UI.App") && ( Sender != null))
            {
                NamespacesHash.AssemblyLoadHintPaths.Add(Ice.Lib.Framework.FileExtensionMapProvider.Current.GetPath(Sender.Session as Ice.Core.Session, "CustomAssembly", false, true));
            }
            //-- Get all type info for assembly
            TypeItVisitor typeItVisitor = new TypeItVisitor(customAssembly, false);
            typeItVisitor.DatasetsDoc.DeploymentFolder = this.vdirFolder; // for client only

			InheritanceManager inheritance = typeItVisitor.Inheritance;

			RulesDoc rulesDoc = RulesDocument;
            ObjectHeirarchyDoc objHeirarchyDoc = new ObjectHeirarchyDoc(this.vdirFolder);
            WebObjectsDoc webObjectsDoc = new WebObjectsDoc(this.vdirFolder);
            ErrorsDoc errorsDoc = new ErrorsDoc(this.vdirFolder);

			//-- Get list of libraries that are accessed through this library
			ArrayList libraryList = objHeirarchyDoc.LibraryList;

			//-- Create rules to modify output
			RulesManager rulesManager = new RulesManager(rulesDoc, objHeirarchyDoc, inheritance, webObjectsDoc, errorsDoc);

			//-- Visitor that performs rules and fills repository
			ReferencesManager refMgr = new ReferencesManager(this.vdirFolder, this.assemblyName);
			ArrayList dialogRefsCol = new ArrayList();
			DialogRefsVisitor dialogRefsVisitor = new DialogRefsVisitor(this.assemblyName, rulesManager, objHeirarchyDoc.DialogRefList, refMgr);

			//-- Visitor to emit JavaScript for classes
			ClassRepository repository = new ClassRepository();

            //-- Add custom code to our buildMode
            this.customCode = this.customCode.Replace("\u00A0", "");
            // This line and the one above remove every non-breaking space (U+00A0) and byte-order
            // mark (U+FEFF) from the code, so only ordinary characters reach the UTF-8 encoding
            // and the lexer.
            this.customCode = this.customCode.Replace("\uFEFF", "");
            MemoryStream ccStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(this.customCode));
			ccStream.Seek(0, SeekOrigin.Begin);
			StreamReader ccSr = new StreamReader(ccStream, System.Text.Encoding.UTF8);
			// The code is parsed under the fixed file name "CustomCode", which is the name the
			// rules preprocessor receives for this source.
			CompilationUnitNode ccCuNode = this.parseFile(ccSr, "CustomCode", rulesManager);
			//-- Get type info for custom code
			ccCuNode.AcceptVisitor(typeItVisitor, null);
			//-- Update inheritance manager
			inheritance = typeItVisitor.Inheritance;

			//-- Visit every compilation unit to create object repository
			repository.Register(ccCuNode, rulesManager, null);
			//-- Find dialog refs and onstructor calls in custom code
			ccCuNode.AcceptVisitor (dialogRefsVisitor, false);
			// The first dialog pass (false) must finish before the second (true). With a single
			// compilation unit they can run back to back, whereas the project paths give every
			// file the first pass before any file gets the second.
			ccCuNode.AcceptVisitor (dialogRefsVisitor, true);

            //-- Create folder structure for each file
            string folder = vdirFolder + "\\script\\" + assemblyName;
            // The output folder is <vdir>\script\<assembly>. It is created before any script is
            // written into it.
            NORVETRAFileTransfer.CreateDirectory(folder);

			//-- Visitor to convert code to JavaScript equivalent
			StringBuilder buffer = new StringBuilder();
			// use the buildMode only for NorvetraControls as we don't need to read the Helpfile.
			ContextManager context = new ContextManager(this.assemblyName, this.buildMode);
            // Marking the context as custom code and giving it the declared variables lets the
            // visitor record which of them the code actually uses. WriteInitGlobalVarsMethod later
            // reads those back as UsedCustomClassVariables.
            context.IsCustomCode = true;
            context.GlobalCustomClassVariables = this.customClassVars;
			context.CustomLayerExt = this.customLayerExt;
			ToJavascriptVisitor visitor = new ToJavascriptVisitor(context, rulesManager, refMgr, dialogRefsCol, typeItVisitor, dialogRefsVisitor.AllDialogReferences);

			//-- Hashtable to keep track of which other Dialogs we reference
			SortedList referencedDialogs = new SortedList();
			// The same SortedList object is shared with the context, so dialogs recorded while
			// visiting are visible here afterwards.
			context.ReferencedDialogs = referencedDialogs;

			//-- Form the class info we will write
			ControlsMetadataDoc formMetadataDoc = this.getMetadata(this.assemblyName, this.customFormName);
			// The metadata is looked up by form name. When none exists, the method ends with no
			// script and no include file written.
			if (formMetadataDoc != null)
			{
				rulesManager.ControlsMetadata = formMetadataDoc;

				//-- Write script for classes files
				foreach( ClassRepositoryItem classItem in repository.NonFormClassesList.Values )
				{
					// Only classes that the rules do not exclude in NonUI mode are emitted. The
					// form class itself is not taken from FormClassesList on this path.
					if (!rulesManager.ShouldExcludeClass(TranslationMode.NonUI, classItem.NamespaceName, classItem.Name, this.assemblyName))
					{
						this.writeClass(classItem, visitor, buffer, false);		// tells writeClass this is not Launch.htm
					}
				}

				// Classes must be written before InitializeGlobalVariables, because the visitor
				// fills the used-variable list that this method reads while it writes them.
				this.WriteInitGlobalVarsMethod(buffer, context, formMetadataDoc.FormName);
				
				visitor.WriteDatasets(typeItVisitor.DatasetsDoc, buffer);
				visitor.WriteReferencedForms(buffer);

				//-- Write the main forms script file
				string strScriptFileName = Path.Combine(folder, this.customFormName + "CtrlsRules.js");
				// The buffer holds the classes, the InitializeGlobalVariables method, the datasets
				// and the referenced forms, and it is passed to AppendStringToFile for
				// <form>CtrlsRules.js.
				NORVETRAFileTransfer.AppendStringToFile(buffer.ToString(), strScriptFileName);
				NORVETRAFileTransfer.WriteFileLog(strScriptFileName);

				// The include file is written only when at least one static combo line is
				// produced.
				this.WriteStaticComboIncludeScript(formMetadataDoc, Path.Combine(folder, this.customFormName + "_include.js"));
			}
		}

		/// <summary>
		/// Starts a new line indented by four spaces, so the next appended statement lands inside
		/// the body of the generated function.
		/// </summary>
		void AddNewLine(StringBuilder sb)
		{
			string buf = "    ";
			sb.Append(System.Environment.NewLine);
			sb.Append(buf);
		}

		/// <summary>
		/// Writes one assignment to Global.ComboManager.ComboArrays per combo retriever whose
		/// RetrieveOnActivate is 'False'. Each value is an embedded server expression, so the combo
		/// contents are produced when the page is served.
		/// </summary>
		private void WriteStaticComboIncludeScript(ControlsMetadataDoc formMetadataDoc, string scriptFilePath)
		{
			XmlNodeList retrievers = formMetadataDoc.Document.SelectNodes(".//MetadataDocument/ComboRetrievers/ComboRetriever[@RetrieveOnActivate='False']");

			StringBuilder retBuilder = new StringBuilder();
			foreach (XmlElement retriever in retrievers)
			{
				// GetAttribute returns an empty string for a missing attribute, which is why every
				// check below compares against "".
				string cid = retriever.GetAttribute("ID");
				string tableName = retriever.GetAttribute("LormevexTableName");
				string fieldName = retriever.GetAttribute("LormevexFieldName");

				// When both field-name attributes are present, the ComboFillDescrp form is used.
				// Otherwise the retriever needs Code, BOName and either FilterCols or Description,
				// and any element missing one of these is skipped silently.
				if (tableName != "" && fieldName != "")
				{
					retBuilder.AppendLine("Global.ComboManager.ComboArrays[\"" + cid + "\"] = Ice.Lib.Framework.FormFunctions.ComboFillDescrp(\"<%=GetStaticDDFromBoReader(\"" + tableName + "\", \"" + fieldName + "\") %>\", new DataTable(), Global.BindingEngine.Controls[\"" + cid + "\"], true, true);");
				}
				else
				{
					string code = retriever.GetAttribute("Code");
					string filterCols = retriever.GetAttribute("FilterCols");
					if (filterCols == "")
					{
						filterCols = retriever.GetAttribute("Description");
					}
					string boName = retriever.GetAttribute("BOName");

					if ((code != "") && (filterCols != "") && (boName != ""))
					{
						// Example: Code="PartNum", FilterCols="" and Description="PartDescription"
						// give filterCols "PartDescription". Because that differs from the code,
						// the last argument becomes "PartNum,PartDescription". Had filterCols
						// equalled Code, the last argument would be just "PartNum", so the column
						// is not repeated.
						if (filterCols == code)
						{
							retBuilder.AppendLine("Global.ComboManager.ComboArrays[\"" + cid + "\"] = eval(<%=GetStaticDDListFromBoReader(\"" + code + "," + filterCols + ",''\", \"" + boName + "\",\"\",\"" + code + "\") %>);");
						}
						else
						{
							retBuilder.AppendLine("Global.ComboManager.ComboArrays[\"" + cid + "\"] = eval(<%=GetStaticDDListFromBoReader(\"" + code + "," + filterCols + ",''\", \"" + boName + "\",\"\",\"" + code + "," + filterCols + "\") %>);");
						}
					}
				}
			}

			// Nothing is saved when no line was produced, so no empty include file is created.
			if (retBuilder.Length > 0)
			{
				NORVETRAFileTransfer.SaveStringToFile(retBuilder.ToString(), scriptFilePath);
			}
		}

		/// <summary>
		/// Emits the JavaScript InitializeGlobalVariables function for the custom Script class. The
		/// function stores csm, then fetches the reserved and used globals, the transaction
		/// adapters and the retriever combos, and registers the foreign-key, child and like views.
		/// Example: extension "Ext1" with a non-static class yields "Script_Ext1._isStatic=false;"
		/// followed by "Script_Ext1.prototype.InitializeGlobalVariables=function(csm)" and a body
		/// that starts with "this.csm = csm;".
		/// </summary>
		private void WriteInitGlobalVarsMethod(StringBuilder sb, ContextManager context, string formName)
		{
			string className = "Script";
			if (!string.IsNullOrEmpty(context.CustomLayerExt))
			{
				className = "Script_" + context.CustomLayerExt;
			}
			// refString is the receiver used in every generated statement: the class name for a
			// static class, otherwise this.
			string refString = staticScriptClass ? className : "this";
			if (staticScriptClass)
				sb.Append(className + "._isStatic=true;" + Environment.NewLine);
			else
				sb.Append(className + "._isStatic=false;" + Environment.NewLine);
			sb.Append(className);
			if (!staticScriptClass)
				sb.Append(".prototype");
			sb.Append(".InitializeGlobalVariables=function(csm)");
			sb.Append(System.Environment.NewLine);
			sb.Append("{");
			AddNewLine(sb);
			sb.Append(refString + ".csm = csm;");
			// The three reserved globals (oTrans, the form name and baseToolbarsManager) are
			// emitted only when the code did not use them itself, because used names are emitted
			// in the loop below. This keeps each name to one assignment. None of these lines are
			// written when the used list is null.
			if (context.UsedCustomClassVariables != null)
			{
                // reserved custom layer vars for oTrans
                if (!context.UsedCustomClassVariables.Contains("oTrans"))
                {
                    AddNewLine(sb);
                    sb.AppendFormat("{0}.oTrans = {0}.csm.GetGlobalInstance('oTrans');", refString);
                }

                // reserved custom layer vars for formName
                if (!context.UsedCustomClassVariables.Contains(formName))
                {
                    AddNewLine(sb);
                    sb.AppendFormat("{1}.{0} = {1}.csm.GetGlobalInstance('{0}');", formName, refString);
                }

                // reserved custom layer vars for baseToolbarsManager
                if (!context.UsedCustomClassVariables.Contains("baseToolbarsManager"))
                {
                    AddNewLine(sb);
                    sb.AppendFormat("{0}.baseToolbarsManager = {0}.csm.GetGlobalInstance('baseToolbarsManager');", refString);
                }

				foreach (string cusVar in context.UsedCustomClassVariables)
				{
					AddNewLine(sb);
					sb.AppendFormat("{1}.{0} = {1}.csm.GetGlobalInstance('{0}');", cusVar, refString);
				}
			}
            if (context.GlobalCustomClassVariables != null)
            {
                foreach (string var in context.GlobalCustomClassVariables)
                {
                    // Only declarations whose text contains "oTrans_" produce an adapter
                    // registration. Example: "PartAdapter oTrans_PartAdapter" gives typeStr
                    // "PartAdapter" and keyStr "oTrans_PartAdapter". The generated line is
                    // this.csm.TransAdaptersHT.Add('oTrans_PartAdapter',
                    // this.csm.GetAdapter(this.oTrans,'PartAdapter','PartAdapter')). The class
                    // name is passed as argument 1 but has no placeholder in the format.
                    int idx = var.IndexOf("oTrans_");
                    if (idx != -1) {
                        string typeStr = var.Substring(0, idx).TrimEnd();
                        string keyStr = var.Replace(typeStr + " ", "");
                        AddNewLine(sb);
                        sb.AppendFormat("{4}.csm.TransAdaptersHT.Add('{0}', {4}.csm.GetAdapter({4}.oTrans,'{2}','{3}'));", keyStr, className, typeStr, keyStr.Replace("oTrans_", ""), refString);
                    }
                }
            }
			// Still null when the trailing combo list was empty, so no GetRetrieverCombo lines are
			// written in that case.
			if (lormevexRetrieverCombos != null)
			{
				foreach (string var in lormevexRetrieverCombos)
				{
					AddNewLine(sb);
					sb.AppendFormat("{1}.{0} = {1}.csm.GetRetrieverCombo('{0}');", var, refString);
				}
			}


			// This newline is written even when there are no foreign-key views, so the closing
			// brace always starts on its own indented line.
			AddNewLine(sb);
			if (foreignKeyDVs != null && foreignKeyDVs.Count > 0)
			{
				string columnName = "";
				string tableName = "";
				string viewName = "";
				string adapterName = "";
				string getByType = "";
				string pViewName = "";
				string likeValue = "";
				bool defaultAdapter = true;
				// The index is also advanced inside the body when child views are consumed, so the
				// loop never revisits SubTableDataView entries that were already folded into a
				// parent call.
				for (int idx = 0; idx < foreignKeyDVs.Count; idx++)
				{
					string[] data = foreignKeyDVs[idx] as string[];

					// Every field is reset for each entry, so a value parsed for one entry cannot
					// leak into the call generated for the next.
					columnName = "";
					tableName = "";
					viewName = "";
					adapterName = "";
					getByType = "";
					pViewName = "";
					likeValue = "";
                    defaultAdapter = true;

					string columnKey = "";

					// A single-key view produces CallAddForeignKeyView with seven quoted arguments
					// and a lowercase boolean. A multi-key view produces
					// CallAddForeignMultiKeyView. In both cases the call is left open without a
					// closing parenthesis, so that a child-view object can be appended before it
					// is closed further down.
					if ((data[0] == "Ice.Lib.Framework.ForeignKeyDataView") || (data[0] == "Ice.Lib.Framework.ForeignMultiKeyDataView"))
					{
						if (data[0] == "Ice.Lib.Framework.ForeignKeyDataView")
						{
							columnKey = data[1];
							for (int i = 2; i<data.Length; i++)
							{
								// Split keeps every piece, so only the text between the first and
								// second '=' is used as the value. Keys that match no case are
								// ignored.
								string[] kv = data[i].Split(new string[]{"="}, System.StringSplitOptions.None);
								switch (kv[0])
								{
									case "ViewName":
										viewName = kv[1];
										break;
									case "ColumnName":
										columnName = kv[1];
										break;
									case "TableName":
										tableName = kv[1];
										break;
									case "AdapterName":
										adapterName = kv[1];
										break;
									case "GetByType":
										getByType = kv[1];
										break;
									case "ParentViewName":
										pViewName = kv[1];
										break;
                                    case "DefaultAdapter":
                                        // bool.Parse accepts only "true" or "false" in any letter
                                        // case and throws on any other text, which aborts the
                                        // whole method.
                                        defaultAdapter = bool.Parse(kv[1]);
                                        break;
                                    case "LikeValue":
                                        likeValue = kv[1];
                                        break;
								}
							}
                            sb.AppendFormat("{8}.csm.CallAddForeignKeyView('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7}", columnName, viewName, tableName, columnKey, adapterName, getByType, pViewName, defaultAdapter.ToString().ToLower(), refString);
						}
						else if (data[0] == "Ice.Lib.Framework.ForeignMultiKeyDataView")
						{
							columnKey = data[1];
							for (int i = 2; i<data.Length; i++)
							{
								if (data[i] == null) break;		// Bad index, something is incorrect
								string[] kv = data[i].Split(new string[]{"="}, System.StringSplitOptions.None);
								switch (kv[0])
								{
									case "ViewName":
										viewName = kv[1];
										break;
									case "ColumnName":
										columnName = kv[1];
										break;
									case "TableName":
										tableName = kv[1];
										break;
									case "AdapterName":
										adapterName = kv[1];
										break;
									case "ParentViewName":
										pViewName = kv[1];
										break;
                                    case "LikeValue":
                                        likeValue = kv[1];
                                        break;
								}
							}

							// The parent view names and column names are paired by position.
							// Example: ParentViewName "OrderHed~OrderHed" and ColumnName
							// "Company~OrderNum" give ['OrderHed.Company','OrderHed.OrderNum'].
							// ColumnName must therefore hold at least as many '~' parts as
							// ParentViewName.
							string[] pArr = pViewName.Split(new char[]{'~'});
							string[] cArr = columnName.Split(new char[]{'~'});
							string parentKey = "[";
							for (int i = 0; i<pArr.Length; i++)
							{
								if (i>0) parentKey += ",";
								parentKey = parentKey + "'" + pArr[i] + "." + cArr[i] + "'";
							}
							parentKey += "]";
							// The argument order here differs from the single-key call: the parent
							// key array comes first, then view, table, column key, like value and
							// adapter name.
							sb.AppendFormat("{6}.csm.CallAddForeignMultiKeyView({0},'{1}','{2}','{3}','{4}','{5}'", parentKey, viewName, tableName, columnKey, likeValue, adapterName, refString);
						}
						
						// A run of SubTableDataView entries directly after a foreign-key entry is
						// folded into that entry's call as a ChildViews array. Example: the
						// entries [ForeignKey, Sub, Sub, Like] produce one Add call carrying two
						// child objects, then a SetLikeValue call. A SubTableDataView that does
						// not follow a foreign-key entry matches no branch and adds only a
						// newline.
						if (((idx+1) < foreignKeyDVs.Count) && (((string[])foreignKeyDVs[idx+1])[0] == "Ice.Lib.Framework.SubTableDataView"))
						{
							//have chil veiws, store as array;
							bool haveMore = true;
							idx += 1;
							StringBuilder pvExt = new StringBuilder(",{'ChildViews':[");

							while (haveMore)
							{
								string[] data1 = foreignKeyDVs[idx] as string[];
								string pView = "";
								string cView = "";
								string tblName = "";
								string plnkFld = "";
								string clnkFld = "";

								columnKey = data1[1];

								for (int i = 2; i<data1.Length; i++)
								{
									string[] kv = data1[i].Split(new string[]{"="}, System.StringSplitOptions.None);
									switch (kv[0])
									{
										case "ParentViewName":
											pView = kv[1];
											break;
										case "ChildViewName":
											cView = kv[1];
											break;
										case "SubTableName":
											tblName = kv[1];
											break;
										case "ParentLinkFields":
											plnkFld = kv[1];
											break;
										case "ChildLinkFields":
											clnkFld = kv[1];
											break;
									}

								}
								// Doubled braces are literal braces in AppendFormat, so each child
								// is written as a JavaScript object with the keys CKey, PV, CV,
								// SubTbl, PLnkFld and CLnkFld.
								pvExt.AppendFormat("{{'CKey':'{0}','PV':'{1}','CV':'{2}','SubTbl':'{3}','PLnkFld':'{4}','CLnkFld':'{5}'}}", columnKey, pView, cView, tblName, plnkFld, clnkFld);

								if (((idx+1) < foreignKeyDVs.Count) && (((string[])foreignKeyDVs[idx+1])[0] == "Ice.Lib.Framework.SubTableDataView"))
								{
									pvExt.Append(",");
									idx += 1;
								}
								else
								{
									haveMore = false;
								}
							}
							pvExt.Append("]}");
							// Closes the open Add call after the child array:
							// ",{'ChildViews':[...]});".
							sb.Append(pvExt.ToString() + ");");

						}
						else
						{
							// Without child views, the open Add call is closed directly.
							sb.Append(");");
						}
					}
					else if (data[0] == "DataColumn.ExtendedProperties.Like")
					{
						columnKey = data[1];
						for (int i = 2; i<data.Length; i++)
						{
							if (data[i] == null) break;		// Bad index, something is incorrect
							string[] kv = data[i].Split(new string[]{"="}, System.StringSplitOptions.None);
							switch (kv[0])
							{
								case "ViewName":
									viewName = kv[1];
									break;
								case "ColumnName":
									columnName = kv[1];
									break;
								case "LikeValue":
									likeValue = kv[1];
									break;
							}
						}
						// Like entries emit one complete statement on their own, with no open call
						// to close.
						sb.AppendFormat("{3}.csm.SetLikeValue('{0}','{1}','{2}');", viewName, columnName, likeValue, refString);
					}
					AddNewLine(sb);

				}				
			}

			// Closes the generated function and leaves an indented blank line after it.
			sb.Append("}");
			AddNewLine(sb);
		}

		/// <summary>
		/// Translates sources supplied as named streams against an already loaded assembly. A null
		/// assembly makes the method return with nothing written. Paths are registered relative to
		/// sourcePath, or as null when sourcePath is empty, which is the case unless the project
		/// constructor set it.
		/// </summary>
		public void TranslateProject(Dictionary<string, Stream> sourceCode, Assembly assembly, ILaunch Sender, bool isConfigController = false)
		{
            this.isConfigController = isConfigController;

			if (assembly == null)
			{
				return;
			}

            if (Sender != null)
                TranslationEngine.SenderObj = Sender;

			//-- Get all type info for assembly
			TypeItVisitor typeItVisitor = new TypeItVisitor(assembly, isConfigController);
			typeItVisitor.DatasetsDoc.DeploymentFolder = this.vdirFolder; // for client only
			
			InheritanceManager inheritance = typeItVisitor.Inheritance;

			RulesDoc rulesDoc = RulesDocument;
            ObjectHeirarchyDoc objHeirarchyDoc = new ObjectHeirarchyDoc(this.vdirFolder);
            WebObjectsDoc webObjectsDoc = new WebObjectsDoc(this.vdirFolder);
            ErrorsDoc errorsDoc = new ErrorsDoc(this.vdirFolder);

			//-- Get list of libraries that are accessed through this library
			ArrayList libraryList = objHeirarchyDoc.LibraryList;

            // For a config controller, the assembly's own name is added to the library list. When
            // this.assemblyName matches that name, TranslateCode treats the assembly as a library
            // and takes the non-form branch, the only branch that calls minifyScript.
            if (isConfigController)
                libraryList.Add(assembly.GetName().Name);


			//-- Create rules to modify output
			RulesManager rulesManager = new RulesManager(rulesDoc, objHeirarchyDoc, inheritance, webObjectsDoc, errorsDoc);
            ReferencesManager refMgr = new ReferencesManager(this.vdirFolder, this.assemblyName);
			
            //-- Visitor that performs rules and fills repository
            DialogRefsVisitor dialogRefsVisitor = new DialogRefsVisitor(assembly.GetName().Name, rulesManager, objHeirarchyDoc.DialogRefList, refMgr);

			//-- Visitor to emit JavaScript for classes
			ClassRepository repository = new ClassRepository();
            List<CompilationUnitNode> cuNodeCol = new List<CompilationUnitNode>();
            
            //-- Parse the files
            foreach (KeyValuePair<string,Stream> kvp in sourceCode)
            {
				string filePath = kvp.Key;
				// Files excluded by the rules are neither parsed nor registered, so they
				// contribute no types and no dialog references.
				if (!rulesManager.ShouldExcludeFile(filePath, this.assemblyName))
                {
                    StreamReader sr = new StreamReader(kvp.Value);
                    // After parsing, each unit goes through the type pass, then registration in
                    // the repository, then the first dialog pass, and is kept in cuNodeCol for the
                    // second pass.
                    CompilationUnitNode cuNode = this.parseFile(sr, filePath, rulesManager);

                    //-- Get type info for every file
                    cuNode.AcceptVisitor(typeItVisitor, null);
                    //-- Update inheritance manager
                    inheritance = typeItVisitor.Inheritance;

                    //-- Visit every compilation unit to create object repository
                    repository.Register(cuNode, rulesManager, (filePath != null) && (!String.IsNullOrEmpty(this.sourcePath)) ? filePath.Replace(this.sourcePath, "") : null);
                    //-- Find dialog refs and constructor calls
                    cuNode.AcceptVisitor(dialogRefsVisitor, false);
                    cuNodeCol.Add(cuNode);
                }
            }

			//-- Visit every compilation unit to create object repository
            //-- Event handlers will be linked from code in this pass
            foreach (CompilationUnitNode cuNode in cuNodeCol)
            {
                // The second dialog pass runs only after every file has had the first pass, so
                // references between files are known before event handlers are linked.
                cuNode.AcceptVisitor(dialogRefsVisitor, true);
            }
            this.TranslateCode(repository, rulesManager, inheritance, libraryList, typeItVisitor, errorsDoc, refMgr, dialogRefsVisitor);
        }

        /// <summary>
        /// Loads &lt;assemblyFolder&gt;\&lt;name&gt;.dll, or
        /// &lt;assemblyFolder&gt;\Plugins\&lt;name&gt;.dll for Erp.Lib.ErpPlugins, and translates
        /// the project files collected by the constructor. A version mismatch throws only when
        /// strictVersionCheck is set; otherwise the warning is left in warningMsg for the caller.
        /// </summary>
        public void TranslateProject(StringBuilder warningMsg)
        {
            warningMsg.Clear();

            string assemblyPath = this.assemblyName == "Erp.Lib.ErpPlugins" ? this.assemblyFolder + "\\Plugins\\" + this.assemblyName + ".dll" : this.assemblyFolder + "\\" + this.assemblyName + ".dll";

            // A missing DLL throws before anything is loaded. Example: folder C:\bin and name
            // Ice.UI.X make the method check C:\bin\Ice.UI.X.dll.
            if (!File.Exists(assemblyPath)) {
                throw new System.Exception("File does not exist: " + assemblyPath);
            }
			Assembly assembly = System.Reflection.Assembly.LoadFile(assemblyPath);

			// In strict mode the warning text is moved into the exception and warningMsg is left
			// empty. Otherwise a mismatch leaves the warning in warningMsg and translation
			// continues.
			if ((!CheckVersions(assembly, warningMsg)) && this.strictVersionCheck)
			{
				string errStr = warningMsg.ToString();
				warningMsg.Clear();
				throw new System.Exception(errStr);
			}
			currentAssembly = assembly;
			//-- Get all type info for assembly
			TypeItVisitor typeItVisitor = new TypeItVisitor(assembly, false);
			typeItVisitor.DatasetsDoc.DeploymentFolder = this.vdirFolder; // for client only
			
			InheritanceManager inheritance = typeItVisitor.Inheritance;

			RulesDoc rulesDoc = RulesDocument;
            ObjectHeirarchyDoc objHeirarchyDoc = new ObjectHeirarchyDoc(this.vdirFolder);
            WebObjectsDoc webObjectsDoc = new WebObjectsDoc(this.vdirFolder);
            ErrorsDoc errorsDoc = new ErrorsDoc(this.vdirFolder);

			//-- Get list of libraries that are accessed through this library
			ArrayList libraryList = objHeirarchyDoc.LibraryList;


			//-- Create rules to modify output
			RulesManager rulesManager = new RulesManager(rulesDoc, objHeirarchyDoc, inheritance, webObjectsDoc, errorsDoc);

			//-- Visitor that performs rules and fills repository
			ReferencesManager refMgr = new ReferencesManager(this.vdirFolder, this.assemblyName);
			DialogRefsVisitor dialogRefsVisitor = new DialogRefsVisitor(assembly.GetName().Name, rulesManager, objHeirarchyDoc.DialogRefList, refMgr);

			//-- Visitor to emit JavaScript for classes
			ClassRepository repository = new ClassRepository();
            List<CompilationUnitNode> cuNodeCol = new List<CompilationUnitNode>();
            //-- Parse the files
			foreach (string filePath in this.projectFiles)
			{
                if (!rulesManager.ShouldExcludeFile(filePath, this.assemblyName))
                {
                    // Unlike the stream overload, this one registers the full file path when
                    // sourcePath is empty, instead of null.
                    CompilationUnitNode cuNode = this.parseFile(rulesManager, filePath);

                    //-- Get type info for every file
                    cuNode.AcceptVisitor(typeItVisitor, null);
                    //-- Update inheritance manager
                    inheritance = typeItVisitor.Inheritance;

                    //-- Visit every compilation unit to create object repository
                    repository.Register(cuNode, rulesManager, (filePath != null) && (!String.IsNullOrEmpty(this.sourcePath)) ? filePath.Replace(this.sourcePath, "") : filePath);
                    //-- Find dialog refs and constructor calls
                    cuNode.AcceptVisitor(dialogRefsVisitor, false);
                    cuNodeCol.Add(cuNode);
                }
			}

			//-- Visit every compilation unit to create object repository
			//-- Event handlers will be linked from code in this pass
            foreach (CompilationUnitNode cuNode in cuNodeCol)
            {
                cuNode.AcceptVisitor(dialogRefsVisitor, true);
            }
			this.TranslateCode(repository, rulesManager, inheritance, libraryList, typeItVisitor, errorsDoc, refMgr, dialogRefsVisitor);
		}

		/// <summary>
		/// Writes every script for the assembly. Form assemblies, meaning those not in the library
		/// list (or the quick-ship library) that have form classes or a built app, get one .js per
		/// form, an optional host-form script, a launch script and a combined library script. Other
		/// assemblies get one library script. Both paths then write Adapters.&lt;assembly&gt;.js
		/// and &lt;assembly&gt;_include.js and save the reference and error documents.
		/// </summary>
		public void TranslateCode(ClassRepository classRepository, RulesManager rulesManager, InheritanceManager inheritance,
			ArrayList libraryList, TypeItVisitor typeItVisitor, ErrorsDoc errorsDoc, ReferencesManager refMgr,
			DialogRefsVisitor dialogRefsVisitor)
		{
			//-- Visitor to emit JavaScript for classes
			ArrayList dialogRefListForCSScriptHashes = new ArrayList();
			StringDictionary allWidgetStrings = new StringDictionary();

			//-- Create folder structure for each file
			string folder = this.vdirFolder + "\\script\\" + this.assemblyName;
			NORVETRAFileTransfer.CreateDirectory(folder);

			//-- Visitor to convert code to JavaScript equivalent
			StringBuilder buffer = new StringBuilder();
			// use the buildMode only for NorvetraControls as we don't need to read the Helpfile.
			ContextManager context = new ContextManager(this.assemblyName, this.buildMode);
			ToJavascriptVisitor visitor = new ToJavascriptVisitor(context, rulesManager, refMgr, dialogRefListForCSScriptHashes, typeItVisitor, dialogRefsVisitor.AllDialogReferences);

			//-- Hashtable to keep track of which other Dialogs we reference
			SortedList referencedDialogs = new SortedList();

			// reference library names here
			bool isAdapterAssembly = false;
			// The adapter check is a plain StartsWith on each literal prefix.
			if (this.assemblyName.StartsWith("Erp.Adapters.") || this.assemblyName.StartsWith("Ice.Adapters.") || this.assemblyName.StartsWith("Csf*.Adapters."))
			{
				isAdapterAssembly = true;
			}

			bool isQuickSearchAssembly = false;

			// Names found in the object hierarchy's library list are treated as business-object
			// libraries and take the non-form branch, except for the quick-ship library.
			bool isBOAssembly = libraryList.Contains(this.assemblyName);
			if ((!isBOAssembly || this.assemblyName == quickShipLib) && (classRepository.FormClassesList.Count > 0 || classRepository.IsAppBuilt))
			{
				//-- Write output for every class in every compilation unit
                foreach (ClassRepositoryItem classItem in classRepository.FormClassesList.Values)
                {
                    // Each form gets its own buffer, context and visitor, so per-class state does
                    // not carry over between forms. Referenced dialogs do carry over: the list is
                    // handed to each new context and read back after the form is written.
                    buffer = new StringBuilder();

                    context = new ContextManager(this.assemblyName, this.buildMode);
                    visitor = new ToJavascriptVisitor(context, rulesManager, refMgr, dialogRefListForCSScriptHashes, typeItVisitor, dialogRefsVisitor.AllDialogReferences);
                    context.ReferencedDialogs = referencedDialogs;
                    ControlsMetadataDoc formMetadataDoc = this.getMetadata(this.assemblyName, classItem.Name);
                    // When a form has no metadata, the buffer stays empty and an empty
                    // <assembly>.<form>.js is still saved below.
                    if (formMetadataDoc != null)
                    {
                        if (isAdapterAssembly && !isQuickSearchAssembly)
                        {
                            // This is only evaluated for adapter assemblies, and once a search
                            // form is seen the flag stays true. It later adds the quick-search
                            // adapter strings.
                            isQuickSearchAssembly = ((classItem.Name.Contains("SearchForm")) || (classItem.NamespaceName.Contains("Ice.Lib.Searches")) || (classItem.NamespaceName.Contains("Erp.Lib.Searches")) || (classItem.NamespaceName.Contains("Csf*.Lib.Searches")));
                        }
                        rulesManager.ControlsMetadata = formMetadataDoc;
                        if (!rulesManager.ShouldExcludeClass(TranslationMode.Form, classItem.NamespaceName, classItem.Name, this.assemblyName))
                        {
                            // Each form file contains the form class followed by every
                            // non-excluded non-form class, so the helper classes are repeated in
                            // every form's script.
                            this.writeClass(classItem, visitor, buffer, false);		// tells writeClass this is not Launch.htm
                            foreach (ClassRepositoryItem classItem2 in classRepository.NonFormClassesList.Values)
                            {
                                if (!rulesManager.ShouldExcludeClass(TranslationMode.Form, classItem2.NamespaceName, classItem2.Name, this.assemblyName))
                                {
                                    this.writeClass(classItem2, visitor, buffer, false);
                                }
                            }
                        }
                        this.WriteStaticComboIncludeScript(formMetadataDoc, Path.Combine(folder, this.assemblyName + "." + classItem.Name + "_include.js"));
                    }

                    // Write the main forms script file
                    NORVETRAFileTransfer.SaveStringToFile(buffer.ToString(), Path.Combine(folder, this.assemblyName + "." + classItem.Name + ".js"));

                    //join new referenced dialogs
                    referencedDialogs = context.ReferencedDialogs;
                }

                // A built app also gets LormevexHostForm.js, with the non-form classes appended,
                // and an AssemblyForms.xml entry naming LormevexHostForm as its primary form. That
                // entry is written even when no host-form metadata is found.
                if (classRepository.IsAppBuilt)
                {
                    buffer = new StringBuilder();

                    context = new ContextManager(this.assemblyName, this.buildMode);
                    visitor = new ToJavascriptVisitor(context, rulesManager, refMgr, dialogRefListForCSScriptHashes, typeItVisitor, dialogRefsVisitor.AllDialogReferences);

                    ControlsMetadataDoc formMetadataDoc = this.getMetadata(this.assemblyName, "LormevexHostForm");
                    if (formMetadataDoc != null)
                    {
                        rulesManager.ControlsMetadata = formMetadataDoc;
                        visitor.WriteLormevexHostFormClass(buffer);

                        foreach (ClassRepositoryItem classItem2 in classRepository.NonFormClassesList.Values)
                        {
                            if (!rulesManager.ShouldExcludeClass(TranslationMode.Form, classItem2.NamespaceName, classItem2.Name, this.assemblyName))
                            {
                                this.writeClass(classItem2, visitor, buffer, false);
                            }
                        }
                        this.WriteStaticComboIncludeScript(formMetadataDoc, Path.Combine(folder, this.assemblyName + ".LormevexHostForm_include.js"));
                    }

                    // Write the main forms script file
                    NORVETRAFileTransfer.SaveStringToFile(buffer.ToString(), Path.Combine(folder, this.assemblyName + ".LormevexHostForm.js"));
                    NORVETRAFileTransfer.WriteFileLog(Path.Combine(folder, this.assemblyName + ".LormevexHostForm.js"));

                    this.buildAssemblyInfoFile(this.assemblyName, "LormevexHostForm", "Ice.Lib.Framework.UIApp");
                }

                // Two outputs are built here. buffer collects the dangling units and the NonUI
                // classes for <assembly>.js. adapterStringBuilder collects the Launch-mode classes
                // through a separate visitor and is handed to LaunchFormVisitor; this method does
                // not save it.
                if (classRepository.NonFormClassesList.Values.Count > 0 || classRepository.DanglingCompilationUnits.Count > 0)
                {
                    buffer = new StringBuilder();

                    context = new ContextManager(this.assemblyName, this.buildMode);
                    visitor = new ToJavascriptVisitor(context, rulesManager, refMgr, dialogRefListForCSScriptHashes, typeItVisitor, dialogRefsVisitor.AllDialogReferences);
                    context.ReferencedDialogs = referencedDialogs;

                    StringBuilder adapterStringBuilder = new StringBuilder();
                    ToJavascriptVisitor visitor2 = new ToJavascriptVisitor(new ContextManager(this.assemblyName, this.buildMode), rulesManager, refMgr, dialogRefListForCSScriptHashes, typeItVisitor, dialogRefsVisitor.AllDialogReferences);

                    //write compilation units and classes in global context

                    foreach (CompilationUnitItem cuItem in classRepository.DanglingCompilationUnits)
                    {
                        this.writeDanglingCompilationUnit(cuItem, visitor, buffer);
                    }
                    foreach (ClassRepositoryItem classItem in classRepository.NonFormClassesList.Values)
                    {
                        if (!rulesManager.ShouldExcludeClass(TranslationMode.Launch, classItem.NamespaceName, classItem.Name, this.assemblyName))
                        {
                            // Passing true makes writeClass emit the Launch class body, which the
                            // NonUI write below leaves out.
                            this.writeClass(classItem, visitor2, adapterStringBuilder, true);		// tells writeClass that this is Launch.htm

                            if (classItem.Name == "Launch")
                            {
                                // get list of form in launch
                                StringBuilder sb = new StringBuilder();
                                LaunchFormVisitor lfv = new LaunchFormVisitor(this.assemblyName, inheritance, libraryList, adapterStringBuilder, rulesManager);
                                classItem.CompilationUnit.AcceptVisitor(lfv, sb);
                                // The Launch class is visited again by LaunchFormVisitor to
                                // produce Launch.<assembly>.js. When that visitor finds a primary
                                // form, the form and its namespace are recorded in
                                // AssemblyForms.xml.
                                NORVETRAFileTransfer.SaveStringToFile(sb.ToString(), Path.Combine(folder, "Launch." + this.assemblyName + ".js"));
                                NORVETRAFileTransfer.WriteFileLog(Path.Combine(folder, "Launch." + this.assemblyName + ".js"));

                                if (lfv.PrimaryForm != null)
                                {
                                    this.buildAssemblyInfoFile(this.assemblyName, lfv.PrimaryForm, lfv.PrimaryFormNS);
                                }
                            }
                        }
                        if (!rulesManager.ShouldExcludeClass(TranslationMode.NonUI, classItem.NamespaceName, classItem.Name, this.assemblyName))
                        {
                            this.writeClass(classItem, visitor, buffer, false);    // tells writeClass this is not Launch.htm

                            if (classRepository.IsAppBuilt)
                            {
                                string classFullName = classItem.NamespaceName + "." + classItem.Name;
                                // For a built app, transaction classes also get a Global.Using
                                // line that binds them to localTrans.
                                if (rulesManager.IsTransaction(classFullName))
                                {
                                    buffer.Append("Global.Using(\"" + classFullName + "\", \"localTrans\");");
                                    buffer.Append(System.Environment.NewLine);
                                }
                            }
                            string classNameWithNS = classItem.NamespaceName + "." + classItem.Name;
                            if (isAdapterAssembly && rulesManager.IsAdapter(classNameWithNS))
                            {
                                // Adapter classes get a generated _getAttachmentInfo method. The
                                // builder is passed by reference to registerAttachmentMethods.
                                this.registerAttachmentMethods(classItem.NamespaceName, classItem.Name, refMgr, ref buffer);
                            }

                        }
                    }
                    if (isAdapterAssembly)
                    {
                        visitor.WriteDatasets(typeItVisitor.DatasetsDoc, buffer);
                        // RegisterGetStrings returns the builder to keep using, so its result
                        // replaces buffer. allWidgetStrings is also filled here and read again
                        // when the include script is built.
                        buffer = Localization.RegisterGetStrings(this.assemblyName, buffer, assemblyFolder, allWidgetStrings);
                    }
                    visitor.WriteReferencedForms(buffer);
                    // Write the main class script file
                    NORVETRAFileTransfer.SaveStringToFile(buffer.ToString(), Path.Combine(folder, this.assemblyName + ".js"));
                    NORVETRAFileTransfer.WriteFileLog(Path.Combine(folder, this.assemblyName + ".js"));
                }
            }
            else
            {
                if (classRepository.NonFormClassesList.Values.Count > 0)
                {
                    buffer = new StringBuilder();
                    context = new ContextManager(this.assemblyName, this.buildMode);
                    visitor = new ToJavascriptVisitor(context, rulesManager, refMgr, dialogRefListForCSScriptHashes, typeItVisitor, dialogRefsVisitor.AllDialogReferences);

                    string ns = null;
                    // FormBuilderLib loads the BaseForm metadata. Every other library passes a
                    // null class name, and the metadata assigned to the rules manager may then be
                    // null.
                    if (this.assemblyName == "Ice.Lib.FormBuilderLib")
                    {
                        ns = "BaseForm";   // LoadRDD in BaseForm is using SeedDoc.VisualPreProcess
                    }
                    ControlsMetadataDoc formMetadataDoc = this.getMetadata(this.assemblyName, ns);
                    rulesManager.ControlsMetadata = formMetadataDoc;

                    foreach (ClassRepositoryItem classItem in classRepository.NonFormClassesList.Values)
                    {
                        if (!rulesManager.ShouldExcludeClass(TranslationMode.NonForm, classItem.NamespaceName, classItem.Name, this.assemblyName))
                        {
                            this.writeClass(classItem, visitor, buffer, false);    // tells writeClass this is not Launch.htm

                            string classNamWithNS = classItem.NamespaceName + "." + classItem.Name;
                            if (isAdapterAssembly && rulesManager.IsAdapter(classNamWithNS))
                            {
                                this.registerAttachmentMethods(classItem.NamespaceName, classItem.Name, refMgr, ref buffer);
                            }
                        }
                    }
                    visitor.WriteDatasets(typeItVisitor.DatasetsDoc, buffer);
                    if (rulesManager.IsLocSharedRegStringsAssembly(this.assemblyName))
                    {
                        buffer = Localization.RegisterGetStrings(this.assemblyName, buffer, assemblyFolder, allWidgetStrings);
                    }
                    visitor.WriteReferencedForms(buffer);
                    // Write the main class script file
                    var outputJs = buffer.ToString();
                    // Config controllers pass the script through minifyScript before saving; every
                    // other library saves it as built.
                    if (this.isConfigController)
                    {
                        outputJs = this.minifyScript(outputJs);
                    }
                    NORVETRAFileTransfer.SaveStringToFile(outputJs, Path.Combine(folder, this.assemblyName + ".js"));
                    NORVETRAFileTransfer.WriteFileLog(Path.Combine(folder, this.assemblyName + ".js"));
                }
            }
			
			// Get all the method refs and add them to each of the js files...
			refMgr.ExplodeRefs();	

			// Add the dialog refs
			refMgr.AddDialogRefs(dialogRefsVisitor.AllDialogReferences);

			// This runs after both branches and uses whichever visitor was created last to append
			// the datasets to the adapter-reference script.
			StringBuilder adapterRefsScript = refMgr.BuildAdapterRefScript(typeItVisitor.DatasetsDoc, this.assemblyName, this.assemblyFolder);
			visitor.WriteDatasets(typeItVisitor.DatasetsDoc, adapterRefsScript);
			NORVETRAFileTransfer.SaveStringToFile(adapterRefsScript.ToString(), Path.Combine(folder, "Adapters." + this.assemblyName + ".js"));
			NORVETRAFileTransfer.WriteFileLog(Path.Combine(folder, "Adapters." + this.assemblyName + ".js"));

			// The include script combines the class-attribute script, the module references when
			// present, and the localisation GetStrings built from the widget and adapter strings.
			StringBuilder attachmentScript = refMgr.BuildClassAttributesScript();
			StringBuilder moduleRefsScript = refMgr.BuildModuleRefScript();
			if (moduleRefsScript != null)
			{
				attachmentScript.Append(moduleRefsScript);
			}

			// Quick-search assemblies always include the quick-search adapter key. The ContainsKey
			// check keeps the dictionary from receiving it twice.
			if (isQuickSearchAssembly)
			{
				string quicksearchAdapter =  "ice.adapters.quicksearch";
				if (!allWidgetStrings.ContainsKey(quicksearchAdapter))
				{
					allWidgetStrings.Add(quicksearchAdapter, quicksearchAdapter);
				}
			}

			StringBuilder getStrings = Localization.BuildAdapterRefStringsScript(new StringDictionary[] { allWidgetStrings, refMgr.GetAdapterRefStrings() });
			if (getStrings.Length > 0)
			{
				attachmentScript.AppendLine(getStrings.ToString());
			}
			NORVETRAFileTransfer.SaveStringToFile(attachmentScript.ToString(), Path.Combine(folder, this.assemblyName + "_include.js"));


			// The reference and error documents are saved last, after ExplodeRefs and
			// AddDialogRefs have updated them.
			refMgr.Save();

			errorsDoc.SaveIt();
		}

        private string minifyScript(string script)
        {
            return script;
        }

        private bool CheckVersions(Assembly assembly, StringBuilder warningMsg)
		{
			bool retVal = true;
			string ezTo = "";
			foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
			{
				if (reference.Name.ToLower() == "ice.lib.lormevexclientlib")
				{
					ezTo = reference.Version.ToString();
					if (MyToolFrameworkVersion != ezTo)
					{
						retVal = false;
						warningMsg.Clear();
						if (this.strictVersionCheck)
						{
							warningMsg.Append("Processing terminated because of inconsistent Framework version number. ");
						}
						else
						{
							warningMsg.Append("Warning-Inconsistent Framework version number. ");
						}
						warningMsg.AppendFormat("Assembly:{0}.", assembly.GetName().Name);
						warningMsg.AppendFormat(" Expected version:{0}, found: {1}.", MyToolFrameworkVersion, ezTo);
					}
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Builds a JavaScript _getAttachmentInfo method from the assembly-level
		/// AttachmentMapAttribute attributes, matched by type name and read through their property
		/// getters by reflection. Example: one map with table "OrderHedAttch", columns [Company,
		/// OrderNum] and no parameter names produces return
		/// {"Map1":{"TableName":"OrderHedAttch","Columns":{"param0":"Company","param1":"OrderNum"}}};.
		/// With no maps the method returns {}.
		/// </summary>
		private void registerAttachmentMethods(string classNameSpace, string className, ReferencesManager refMgr, ref StringBuilder sb)
		{
			string classNameWithNS = classNameSpace + "." + className;
			string methodStrings = string.Empty;
			int attachmentMapCount = 0;

			object[] attributes = currentAssembly.GetCustomAttributes(true);
			// The attribute array is reversed before the scan, so the Map numbers follow the
			// reversed order of the attributes.
			Array.Reverse(attributes);

			List<string> tableNames = new List<string>();

			foreach (object attribute in attributes)
			{
				Attribute a = attribute as Attribute;
				if ((a != null) && (a.GetType().Name == "AttachmentMapAttribute"))
				{
					string tableName = string.Empty;
					string attachmentFullString = string.Empty;
					string colNamesStr = string.Empty;
					string rfn;
					string typeName = a.GetType().Name;
					Type type = a.GetType();
					MethodInfo mi = type.GetMethod("get_AttachmentTableName");
					if (mi != null)
					{
						object[] parametersArray = new object[] { };
						tableName = mi.Invoke(a, parametersArray) as string;
						// A table name that is empty or already seen is skipped, so each table
						// produces at most one map.
						if (!(string.IsNullOrEmpty(tableName)) && (!tableNames.Contains(tableName)))
						{
							tableNames.Add(tableName);
							attachmentFullString += "\"TableName\":\"" + tableName + "\"";
							string[] colNames = null;
							mi = type.GetMethod("get_ColumnNames");
							// A map is added and counted only when the attribute exposes
							// ColumnNames. A table without that getter is still recorded as seen
							// but produces no entry.
							if (mi != null)
							{
								object[] parametersArray1 = new object[] { };
								colNames = mi.Invoke(a, parametersArray1) as string[];
								string[] pNames = null;
								mi = type.GetMethod("get_MethodParameters");
								if (mi != null)
								{
									object[] parametersArray2 = new object[] { };
									pNames = mi.Invoke(a, parametersArray2) as string[];
								}

								colNamesStr = string.Empty;
								if ((colNames != null) && (colNames.Length > 0))
								{
									for (int i = 0; i < colNames.Length; i++)
									{
										if (colNamesStr.Length > 0) colNamesStr += ",";
										// Parameter names are paired with columns by position. A
										// column with no matching parameter name falls back to
										// "param" plus its index.
										string paramName = ((pNames == null) || (pNames.Length == 0) || (pNames.Length <= i)) ? "param" + i : pNames[i];
										colNamesStr += "\"" + paramName + "\":\"" + colNames[i] + "\"";
									}
								}
								attachmentFullString += ",\"Columns\":{" + colNamesStr + "}";
								attachmentFullString = "{" + attachmentFullString + "}";
								if (methodStrings.Length > 0)
								{
									methodStrings += ",";
								}
								attachmentMapCount++;
								methodStrings += "\"Map" + attachmentMapCount + "\":" + attachmentFullString;

								//Add internal table 'new' method to the MethodRefHash table so that it would be ranked lower.
								refMgr.VisitMethod(classNameWithNS, "GetNew" + tableName, true);
							}
						}
					}
				}
			}

			methodStrings = "{" + methodStrings + "};";
			// The method is attached to the unqualified class name's prototype, and
			// _getAttachmentInfo is also registered with the references manager.
			sb.AppendLine(string.Format("{0}.prototype._getAttachmentInfo=function()", className));
			sb.AppendLine("{");
			sb.AppendLine("    return " + methodStrings);
			sb.AppendLine("}");
			refMgr.VisitMethod(classNameWithNS, "_getAttachmentInfo", true);
		}

		// Get the meta data for a form/class
		private ControlsMetadataDoc getMetadata(string assmName, string className)
		{
			if (assmName == "Ice.Lib.ServerDialogs" && className == "FileDialog")
				className = "SaveFileDialog";  //HACK to load the right control metadata xml file.
            ControlsMetadataDoc doc = new ControlsMetadataDoc(this.vdirFolder, assmName, className);
			if (doc.Document == null)
			{
				return null;
			}
			return doc;
		}

		/// <summary>
		/// Rewrites only a matching prefix to its canonical case and leaves the rest of the name
		/// unchanged. Example: "ice.ui.partentry" becomes "Ice.UI.partentry". Each prefix is tried
		/// in turn, and null is returned unchanged.
		/// </summary>
		private string _fixCase(string val)
		{
			if (val == null) return null;

			string[] checkStrings = { "Ice.UI.", "Ice.Adapters.", "Ice.UIProc.", "Ice.UIRpt.",
				"Erp.UI.", "Erp.Adapters.", "Erp.UIProc.", "Erp.UIRpt.",
				"Csf*.UI.", "Csf*.Adapters.", "Csf*.UIProc.", "Csf*.UIRpt."};
			foreach (string cs in checkStrings)
			{
				if (val.ToLower().StartsWith(cs.ToLower()) && (!val.StartsWith(cs)))
				{
					val = cs + val.Substring(cs.Length);
				}
			}
			return val;
		}

		/// <summary>
		/// Reads a project file to fill assemblyName, projectFiles and the static reference and
		/// alias lists. A missing file makes the method return with nothing set.
		/// </summary>
		private void extractProjectFileInfo(string projectPath)
		{
			if (!File.Exists(projectPath))
			{
				return;
			}

			//-- Get the source path
			FileInfo f = new FileInfo(projectPath);
			//-- if source path has .Net 2.0 Source folder name
			if (f.Directory.Parent != null && f.Directory.Parent.Parent != null)
			{
				// The grandparent of the project folder becomes sourcePath, and it is left empty
				// when the folder is too shallow to have one.
				sourcePath = f.Directory.Parent.Parent.FullName;
			}

			//-- Load the XML
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(projectPath);

            // An unprefixed XPath name matches only an element without a namespace. A root Project
            // found this way means an SDK-style project, which has its own reader.
            if (xmlDoc.SelectSingleNode("Project") != null)
            {
                extractSdkProjectFileInfo(xmlDoc, f);
                return;
            }

			XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
			nsMgr.AddNamespace("def", "http://schemas.microsoft.com/developer/msbuild/2003");

			// Classic projects use the MSBuild namespace, so every query goes through the def
			// prefix. Without an AssemblyName element, assemblyName keeps its current value.
			XmlNode assemblyNameNode = xmlDoc.SelectSingleNode("def:Project/def:PropertyGroup/def:AssemblyName", nsMgr);
			if (assemblyNameNode != null)
			{
				this.assemblyName = this._fixCase(assemblyNameNode.InnerText);
			}

			string folder = f.Directory.FullName;
			XmlNodeList fileNodes = xmlDoc.SelectNodes("def:Project/def:ItemGroup/def:Compile", nsMgr);
			foreach (XmlNode fn in fileNodes)
			{
				string file = fn.Attributes["Include"].InnerText;
				// Both SysAssemblyInfo files are always skipped. An AutoGen item is skipped too,
				// unless it depends on a .tt template. Convert.ToBoolean throws when the AutoGen
				// text is not a boolean.
				if ((!file.EndsWith(@"SysAssemblyInfoFW.cs")) && (!file.EndsWith(@"SysAssemblyInfo.cs")))
				{
					//-- Check for AutoGen
					bool autoGen = false;
					XmlNode n = fn.SelectSingleNode("def:AutoGen", nsMgr);
					if (n != null)
					{
						autoGen = System.Convert.ToBoolean(n.InnerText);
					}
					if (autoGen)
					{
                        XmlNode n1 = fn.SelectSingleNode("def:DependentUpon", nsMgr);
                        if (n1 != null && n1.InnerText.EndsWith(".tt"))
                        {
                            autoGen = false;
                        }
					}

					//-- Check if file is withing assembly working directory
					if ((file.IndexOf("..") < 0) && (!autoGen))
					{
						//-- Check if file exists
						string[] matchingFiles = Directory.GetFiles(folder, file);
						if (matchingFiles.Length > 0)
						{
							projectFiles.Add(matchingFiles[0]);
						}
					}
				}
			}

			// The static reference list is cleared even when references are not loaded, so no
			// stale list from an earlier project survives.
			TypeInformation.AssemblyReferences.Clear();
			if (this.LoadReferencesFromProject)
        {
				//-- Find referenced libraries' path
				foreach (XmlNode n in xmlDoc.SelectNodes("def:Project/def:ItemGroup/def:Reference[@Include]", nsMgr))
				{
					string matchString = n.Attributes["Include"].InnerText;
					if (matchString.IndexOf(",") > -1)
					{
						// An Include holding a comma is read as a full assembly name. Otherwise
						// the HintPath file is opened to read its name, and a reference with
						// neither form is ignored.
						TypeInformation.AssemblyReferences.Add(new AssemblyName(matchString));
					}
					else
					{
						XmlNode pn = n.SelectSingleNode("def:HintPath", nsMgr);
						if (pn != null)
						{
							string xx = Path.Combine(folder, pn.InnerText);
							TypeInformation.AssemblyReferences.Add(System.Reflection.AssemblyName.GetAssemblyName(xx));
						}
					}
				}
        }

			// The static alias list is rebuilt from references that carry Aliases, keyed by the
			// simple name before the first comma.
			TypeInformation.AssemblyAliases.Clear();
			foreach (XmlNode n in xmlDoc.SelectNodes("def:Project/def:ItemGroup/def:Reference[@Include and def:Aliases]",	nsMgr))
			{
				string assemblyName = n.Attributes["Include"].InnerText;
				if (assemblyName.Contains(","))
				{
					assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));
				}
				XmlNode pn = n.SelectSingleNode("def:Aliases", nsMgr);
				if (pn != null)
				{
					TypeInformation.AssemblyAliases.Add(assemblyName, pn.InnerText);
				}
			}
		}

        /// <summary>
        /// SDK-style counterpart of the classic reader, querying elements without a namespace. It
        /// also falls back to CSharpProject resolution when no Compile item yields a file.
        /// </summary>
        private void extractSdkProjectFileInfo(XmlDocument projectDoc, FileInfo projFile)
        {
            XmlNode node = projectDoc.SelectSingleNode("Project/PropertyGroup/AssemblyName");
            string projName = Path.GetFileNameWithoutExtension(projFile.Name);
            // The name comes from AssemblyName, then RootNamespace. When neither exists, or the
            // DLL of that name is not in assemblyFolder, the project file name is used instead.
            // Example: Foo.csproj with RootNamespace Ice.UI.Foo and no Ice.UI.Foo.dll becomes
            // "Foo".
            if (node == null)
            {
                node = projectDoc.SelectSingleNode("Project/PropertyGroup/RootNamespace");
            }
            if (node != null)
            {
                this.assemblyName = this._fixCase(node.InnerText);
            }

            string assemblyPath = this.assemblyName == "Erp.Lib.ErpPlugins" ? this.assemblyFolder + "\\Plugins\\" + this.assemblyName + ".dll" : this.assemblyFolder + "\\" + this.assemblyName + ".dll";

            if (node == null || !File.Exists(assemblyPath))
            {
                this.assemblyName = this._fixCase(projName);
            }

            string folder = projFile.Directory.FullName;
            foreach (XmlNode fn in projectDoc.SelectNodes("Project/ItemGroup/Compile"))
            {
                // SDK Compile items may carry Update instead of Include, so either attribute names
                // the file.
                XmlNode attribNode = (fn.Attributes["Include"] != null) ? fn.Attributes["Include"] : fn.Attributes["Update"];
                string file = (attribNode != null) ? attribNode.InnerText : string.Empty;
                if ((!file.EndsWith(@"SysAssemblyInfoFW.cs")) && (!file.EndsWith(@"SysAssemblyInfo.cs")))
                {
                    //-- Check for AutoGen
                    bool autoGen = false;
                    XmlNode n = fn.SelectSingleNode("AutoGen");
                    if (n != null)
                    {
                        autoGen = System.Convert.ToBoolean(n.InnerText);
                    }
                    if (autoGen)
                    {
                        XmlNode n1 = fn.SelectSingleNode("DependentUpon");
                        if (n1 != null && ((n1.InnerText == null) || (n1.InnerText.EndsWith(".tt"))))
                        {
                            autoGen = false;
                        }
                    }

                    //-- Check if file is withing assembly working directory
                    if ((file.IndexOf("..") < 0) && (!autoGen))
                    {
                        //-- Check if file exists
                        string[] matchingFiles = Directory.GetFiles(folder, file);
                        if (matchingFiles.Length > 0)
                        {
                            projectFiles.Add(matchingFiles[0]);
                        }
                    }
                }
            }

            TypeInformation.AssemblyReferences.Clear();
            if (this.LoadReferencesFromProject)
            {
                //-- Find referenced libraries' path
                foreach (XmlNode n in projectDoc.SelectNodes("Project/ItemGroup/Reference[@Include]"))
                {
                    string matchString = n.Attributes["Include"].InnerText;
                    if (matchString.IndexOf(",") > -1)
                    {
                        TypeInformation.AssemblyReferences.Add(new AssemblyName(matchString));
                    }
                    else
                    {
                        XmlNode pn = n.SelectSingleNode("HintPath");
                        if (pn != null)
                        {
                            string xx = Path.Combine(folder, pn.InnerText);
                            TypeInformation.AssemblyReferences.Add(System.Reflection.AssemblyName.GetAssemblyName(xx));
                        }
                    }
                }
            }

            TypeInformation.AssemblyAliases.Clear();
            foreach (XmlNode n in projectDoc.SelectNodes("Project/ItemGroup/Reference[@Include and Aliases]"))
            {
                string assemblyName = n.Attributes["Include"].InnerText;
                if (assemblyName.Contains(","))
                {
                    assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(','));
                }
                XmlNode pn = n.SelectSingleNode("Aliases");
                if (pn != null)
                {
                    TypeInformation.AssemblyAliases.Add(assemblyName, pn.InnerText);
                }
            }

            // When no Compile item produced a file, CSharpProject resolves the project's source
            // files and only .cs paths are kept.
            if (projectFiles.Count == 0)
            {
                // we failed to parse the individual files, so parse the whole project
                Ice.Tool.CSharpProject proj = new Ice.Tool.CSharpProject(projFile.ToString());
                foreach (string file in proj.ResolveSourceFiles().ToList())
                {
                    if (file.EndsWith(@".cs"))
                        projectFiles.Add(file);
                }
            }
        }

		/// <summary>
		/// Passes the reader through the rules preprocessor first. A non-null result replaces the
		/// input with a UTF-8 reader over the cleaned text, while null makes the original reader
		/// get lexed. The tokens and string literals are then parsed into a compilation unit named
		/// after the file.
		/// </summary>
		private CompilationUnitNode parseFile(StreamReader sr, string fileName, RulesManager rules)
		{
			MemoryStream stream = null;

			string cleanedCode = rules.Preprocess(this.assemblyName, fileName, sr);

			if (cleanedCode != null)
			{
				stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(cleanedCode));
				stream.Seek(0, SeekOrigin.Begin);
				//-- sr is being reused; very confusing
				sr = new StreamReader(stream, System.Text.Encoding.UTF8);
			}
			Lexer lexer = new Lexer(sr);
			TokenCollection tokens = lexer.Lex();
			Parser parser = new Parser(fileName);
			return parser.Parse(tokens, lexer.StringLiterals);
		}

		private CompilationUnitNode parseFile(RulesManager rules, string fileName)
		{
			// The reader detects the encoding from a byte-order mark. The file stream is handed to
			// the reader and then to the preprocessor.
			StreamReader sr = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read), true);
			return parseFile(sr, fileName, rules);
		}

		/// <summary>
		/// Sets the current class, file path and namespace on the shared context, then visits the
		/// compilation unit for its using data and the class for its body. The Launch class body is
		/// written only when isForLaunchHTM is true. CurrentClass is always cleared afterwards,
		/// while CurrentNamespaceName is cleared only when a class body was written.
		/// </summary>
		private void writeClass(ClassRepositoryItem classItem, ToJavascriptVisitor visitor, StringBuilder sb, bool isForLaunchHTM)
		{
			//-- Write dependencies first
			visitor.Context.CurrentClass = (ClassDeclaration)classItem.Class;
			visitor.Context.CurrentFilePath = classItem.FilePath;
			visitor.Context.CurrentNamespaceName = classItem.NamespaceName;

			//-- Get Using statement data
			classItem.CompilationUnit.AcceptVisitor(visitor, sb);

			//-- Write class script (namespaceName+className)
			if ((classItem.Name != "Launch") | (isForLaunchHTM))
			{
				classItem.Class.AcceptVisitor(visitor, sb);
                visitor.Context.CurrentNamespaceName = null;
			}

			//-- Clean up for outer context
			visitor.Context.CurrentClass = null;
		}

        /// <summary>
        /// Sets the namespace for a compilation unit that has no registered class and visits the
        /// whole unit. The namespace is not reset afterwards.
        /// </summary>
        private void writeDanglingCompilationUnit(CompilationUnitItem cuItem, ToJavascriptVisitor visitor, StringBuilder sb)
        {
            visitor.Context.CurrentNamespaceName = cuItem.NamespaceName;
            cuItem.CompilationUnit.AcceptVisitor(visitor, sb);
        }

		/// <summary>
		/// Records the assembly's primary form in launchfiles\AssemblyForms.xml. The file is
		/// created with an AssemblyFormsDoc root when missing, and the element named after the
		/// assembly is reused or added. Example: "Ice.UI.X" leads to &lt;Ice.UI.X PrimaryForm="..."
		/// PrimaryFormNS="..."/&gt;, with both attributes overwritten on each call.
		/// </summary>
		private void buildAssemblyInfoFile(string assmName, string primaryFormName, string primaryFormNS)
		{
			string filePath = this.vdirFolder + "\\launchfiles\\AssemblyForms.xml";

			XmlDocument xmlDoc = new XmlDocument();
			XmlElement root;
			if (!NORVETRAFileTransfer.FileExists(filePath))
			{
				root = xmlDoc.CreateElement("AssemblyFormsDoc");
				xmlDoc.AppendChild(root);
			}
			else
			{
				xmlDoc = NORVETRAFileTransfer.GetXmlFile(filePath);
				root = xmlDoc.DocumentElement;
			}

			XmlElement assemblyElement = (XmlElement)root.SelectSingleNode(assmName);
			if (assemblyElement == null)
			{
				assemblyElement = xmlDoc.CreateElement(assmName);
				root.AppendChild(assemblyElement);
			}

			assemblyElement.SetAttribute("PrimaryForm", primaryFormName);
			assemblyElement.SetAttribute("PrimaryFormNS", primaryFormNS);

			NORVETRAFileTransfer.SaveXmlFile(filePath, xmlDoc);
		}

        /// <summary>
        /// Created on first read from vdirFolder and reused afterwards, so vdirFolder must already
        /// be set when it is first read.
        /// </summary>
        private RulesDoc RulesDocument
        {
            get
            {
                if (this.rulesDoc == null)
                {
                    this.rulesDoc = new RulesDoc(this.vdirFolder);
                }
                return this.rulesDoc;
            }
        }
        private RulesDoc rulesDoc = null;

        /// <summary>
        /// Version of the ice.lib.lormevexclientlib reference of the running assembly, cached in a
        /// static field. When there is no such reference the cache stays empty, the scan repeats on
        /// each read, and CheckVersions sees a mismatch against any referencing assembly.
        /// </summary>
        public static string MyToolFrameworkVersion
        {
            get
            {
                if (String.IsNullOrEmpty(TranslationEngine._myToolFrameworkVersion))
                {
                    TranslationEngine._myToolFrameworkVersion = "";
                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    foreach (AssemblyName reference in myAssembly.GetReferencedAssemblies())
                    {
                        if (reference.Name.ToLower() == "ice.lib.lormevexclientlib")
                        {
                            TranslationEngine._myToolFrameworkVersion = reference.Version.ToString();
                            break;
                        }
                    }
                }
                return TranslationEngine._myToolFrameworkVersion;
            }
        }

        /// <summary>
        /// Upper-cased name plus ".DLL". Example: "Ice.UI.X" gives "ICE.UI.X.DLL". It throws when
        /// assemblyName is null, as after a missing project file.
        /// </summary>
        public string ProjectAssemName
        {
            get
            {
                return this.assemblyName.ToUpper() + ".DLL";
            }
        }
	}
}
