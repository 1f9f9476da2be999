/*
 * Loads one translation-rules XML document at construction and answers questions about it through
 * lazily built, cached lists. Rule-list properties each run buildNodeRules on one XPath and keep
 * the resulting NodeTypeRule values. The Should* methods build their lookup lists on their first
 * call and then test names for membership. Class and field checks hand their type lists to
 * InheritanceManager.IsTypeOf, and property rules are built by InheritanceManager itself. No shown
 * member resets a cache, so each section is read from the document at most once per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

using Ice.Norvetra;

namespace Ice.Norvetra.TranslationTool
{
	internal class RulesDoc
	{
		/// <summary>
		/// Parsed rules file, assigned only by the constructor and queried by every lazy builder
		/// below.
		/// </summary>
		XmlDocument document = null;

		// Each node array list contains a struct for each node that defines how that node should be
		// changed.   
		ArrayList preparserRules = null;
		ArrayList libFormRules = null;
		ArrayList enumeratorRules = null;
		/// <summary>
		/// Unlike the rule lists, this holds lowercased assembly-name strings rather than
		/// NodeTypeRule values.
		/// </summary>
		ArrayList locSharedRegStrings = null;

		ArrayList identifierRules = null;
		ArrayList memberAccessRules = null;
        ArrayList memberTypeRules = null;
        ArrayList includeNamespaceRules = null;
        ArrayList typeRules = null;
        ArrayList elementAccessRules = null;
        ArrayList addArgsRules = null;
        ArrayList findControlRules = null;
        ArrayList ignoreOverloadRules = null;
        ArrayList generateMethodStubRules = null;


        /// <summary>
        /// Filled by InheritanceManager.BuildPropertySyntaxList, so its element type is decided
        /// there.
        /// </summary>
        ArrayList propertyReplacementList = null;
        /// <summary>
        /// Each of these lookup caches stays null until the matching check first runs; null means
        /// "not yet read", not "no rules".
        /// </summary>
        ArrayList excludeMethodNameIs = null;

        ArrayList excludeFileNameIs = null;
        /// <summary>
        /// Maps an assembly name to the file names listed for it; the file check treats these as
        /// the only files kept for that assembly.
        /// </summary>
        Dictionary<string, ArrayList> includeAssmFileNames = null;

        ArrayList excludeClassNames = null;
        ArrayList excludeNamespaceNames = null;
        /// <summary>
        /// Namespace prefixes, filled in the same pass as excludeNamespaceNames and only ever built
        /// alongside it.
        /// </summary>
        ArrayList excludeNamespaceStarts = null;
        Dictionary<string, ArrayList> includeAssmClassNames = null;

        ArrayList excludeFieldTypes = null;

        ArrayList loadReferencesFromProject = null;	

		/// <summary>
		/// The path is joined with a backslash, so a vdirFolder of "C:\site" reads
		/// "C:\site\xml\TranslationRulesDoc.xml".
		/// </summary>
		public RulesDoc(string vdirFolder)
		{
			document = NORVETRAFileTransfer.GetXmlFile(vdirFolder + "\\xml\\TranslationRulesDoc.xml");		
		}

		/// <summary>
		/// A missing section yields an empty list, which is not null, so the XPath query still runs
		/// only once per instance.
		/// </summary>
		public ArrayList PreparserRules
		{
			get
			{
				if (preparserRules == null)
				{
					preparserRules = this.buildNodeRules("Rules/PreparserRules/Replace");
				}
				return preparserRules;
			}
		}

		public ArrayList LibFormRules
		{
			get
			{
				if (libFormRules == null)
				{
					libFormRules = this.buildNodeRules("Rules/LibFormRules/LibForm");
				}
				return libFormRules;
			}
		}

		public ArrayList EnumeratorRules
		{
			get
			{
				if (enumeratorRules == null)
				{
					enumeratorRules = this.buildNodeRules("Rules/SyntaxRules/Enumerator");
				}
				return enumeratorRules;
			}
		}

		public ArrayList LocSharedRegStrings
		{
			get
			{
				if (locSharedRegStrings == null)
				{
					locSharedRegStrings = new ArrayList();
					string xpath = "Rules/LocalizationRules/SharedRegStrings/Assembly";
					foreach (XmlNode node in document.SelectNodes(xpath))
					{
						// A Assembly node without a Name attribute makes the indexer return null
						// and the InnerText access throw.
						string assm = node.Attributes["Name"].InnerText;
						// Stored lowercased, so callers must lowercase a name before testing it
						// against this list.
						locSharedRegStrings.Add(assm.ToLower());
					}
				}
				return locSharedRegStrings;
			}
		}

		public ArrayList IdentifierRules
		{
			get
			{
				if (identifierRules == null)
				{
					identifierRules = this.buildNodeRules("Rules/SyntaxRules/Identifier");
				}
				return identifierRules;
			}
		}

		/// <summary>
		/// Backed by the memberAccessRules field and built from Member nodes.
		/// </summary>
		public ArrayList MemberRules
		{
			get
			{
				if (memberAccessRules == null)
				{
					memberAccessRules = this.buildNodeRules("Rules/SyntaxRules/Member");
				}
				return memberAccessRules;
			}
		}

        public ArrayList MemberTypeRules
        {
            get
            {
                if (memberTypeRules == null)
                {
                    memberTypeRules = this.buildNodeRules("Rules/SyntaxRules/MemberType");
                }
                return memberTypeRules;
            }
        }

        public ArrayList IncludeNamespaceRules
        {
            get
            {
                if (includeNamespaceRules == null)
                {
                    includeNamespaceRules = this.buildNodeRules("Rules/SyntaxRules/IncludeNamespace");
                }
                return includeNamespaceRules;
            }
        }

        public ArrayList TypeRules
		{
			get
			{
				if (typeRules == null)
				{
					typeRules = this.buildNodeRules("Rules/SyntaxRules/Type");
				}
				return typeRules;
			}
		}

        public ArrayList ElementAccessRules
        {
            get
            {
                if (elementAccessRules == null)
                {
                    elementAccessRules = this.buildNodeRules("Rules/SyntaxRules/ElementAccess");
                }
                return elementAccessRules;
            }
        }

		public ArrayList AddArgsRules
		{
			get
			{
				if (addArgsRules == null)
				{
					addArgsRules = this.buildNodeRules("Rules/SyntaxRules/AddArgs");
				}
				return addArgsRules;
			}
		}

		public ArrayList FindControlRules
		{
			get
			{
				if (findControlRules == null)
				{
					findControlRules = this.buildNodeRules("Rules/SyntaxRules/FindControl");
				}
				return findControlRules;
			}
		}

		public ArrayList IgnoreOverloadRules
		{
			get
			{
				if (ignoreOverloadRules == null)
				{
					ignoreOverloadRules = this.buildNodeRules("Rules/SyntaxRules/IgnoreOverload");
				}
				return ignoreOverloadRules;
			}
		}

        public ArrayList GenerateMethodStubRules
        {
            get
            {
                if (generateMethodStubRules == null)
                {
                    generateMethodStubRules = this.buildNodeRules("Rules/SyntaxRules/GenerateStubMethod");
                }
                return generateMethodStubRules;
            }
        }

		/// <summary>
		/// The inheritance argument is used only on the first call; later calls return the cached
		/// list whatever manager is passed.
		/// </summary>
		public ArrayList GetPropertyReplacementList(InheritanceManager inheritance)
		{
			if (propertyReplacementList == null)
			{
				propertyReplacementList = new ArrayList();
				string xpath = "Rules/PropertySyntaxRules/PropertySyntax";
				foreach (XmlNode node in document.SelectNodes(xpath))
				{
					string mode = node.Attributes["Mode"].InnerText;
					string val = node.Attributes["Value"].InnerText;
					string method = null;
					// Method is optional and stays null when absent, while Mode and Value are
					// required and throw if missing.
					if (node.Attributes["Method"] != null)
					{
						method = node.Attributes["Method"].InnerText;
					}
					inheritance.BuildPropertySyntaxList(propertyReplacementList, mode, val, method);
				}
			}
			return propertyReplacementList;
        }

        /// <summary>
        /// Only Exclude nodes with Mode "NameIs" count; other modes are read and dropped, and the
        /// match is an exact case-sensitive string comparison.
        /// </summary>
        public bool ShouldExcludeMethod(string methodName)
        {
            if (excludeMethodNameIs == null)
            {
                excludeMethodNameIs = new ArrayList();
                string xpath = "Rules/ExcludeRules/Exclude[@NodeType=\"Method\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string mode = node.Attributes["Mode"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (mode == "NameIs")
                    {
                        excludeMethodNameIs.Add(val);
                    }
                }
            }
            return excludeMethodNameIs.Contains(methodName);
        }

        /// <summary>
        /// The name-based exclusion is tried first, and the per-assembly include list is consulted
        /// only when the file was not already excluded and an assembly name was given.
        /// </summary>
        public bool ShouldExcludeFile(string fileName, string assmName = null)
        {
            bool retVal = this.checkExcludeFile(fileName);

            if (!retVal && assmName != null)
            {
                retVal = this.checkExcludeAssmFile(fileName, assmName);
            }
            return retVal;
        }

        private bool checkExcludeFile(string fileName)
        {
            if (excludeFileNameIs == null)
            {
                excludeFileNameIs = new ArrayList();
                string xpath = "Rules/ExcludeRules/Exclude[@NodeType=\"File\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string mode = node.Attributes["Mode"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (mode == "NameIs")
                    {
                        excludeFileNameIs.Add(val);
                    }
                }
            }
            // Only the text after the last backslash is compared, so "src\Forms\Main.cs" is tested
            // as "Main.cs"; forward-slash paths are compared whole.
            if (fileName.Contains("\\"))
            {
                fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
            }
            return excludeFileNameIs.Contains(fileName);
        }

        /// <summary>
        /// Works as an inverted include list: a file is excluded only when its assembly has Include
        /// entries and the file is not among them. With one entry Assembly "A", Value "X.cs", file
        /// "Y.cs" in A is excluded, "X.cs" in A is kept, and every file in assembly B is kept.
        /// </summary>
        private bool checkExcludeAssmFile(string fileName, string assmName)
        {
            // Returns false for a null assembly, the same result the public caller gives by not
            // calling here.
            if( assmName == null )
                return false;
            if (includeAssmFileNames == null)
            {
                includeAssmFileNames = new Dictionary<string, ArrayList>();
                string xpath = "Rules/AssemblyIncludeRules/Include[@NodeType=\"File\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    // Despite its name, mode holds the Assembly attribute and becomes the
                    // dictionary key.
                    string mode = node.Attributes["Assembly"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (!includeAssmFileNames.ContainsKey(mode))
                    {
                        includeAssmFileNames.Add(mode, new ArrayList());
                    }
                    includeAssmFileNames[mode].Add(val);
                }
            }
            // Strips the directory the same way as checkExcludeFile so both checks compare bare
            // file names.
            if (fileName.Contains("\\"))
            {
                fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
            }
            return includeAssmFileNames.ContainsKey(assmName) && !includeAssmFileNames[assmName].Contains(fileName);
        }

        /// <summary>
        /// Combines namespace and class into one name, for example "App.Forms" and "Main" give
        /// "App.Forms.Main". The three tests run in order (type ancestry, namespace, assembly
        /// include list) and stop at the first that returns true.
        /// </summary>
        public bool ShouldExcludeClass(InheritanceManager inheritance, string ns, string className, string assmName = null)
        {
            string classFullName = ns + "." + className;

            bool retVal = this.checkExcludeClass(inheritance, classFullName);

            if (!retVal)
            {
                retVal = this.checkExcludeNamespace(ns);
            }
            if (!retVal && assmName != null)
            {
                retVal = this.checkExcludeAssmClass(classFullName, assmName);
            }
            return retVal;
        }

        /// <summary>
        /// Keeps only Mode "TypeOf" entries; whether the class matches one of them is decided by
        /// inheritance.IsTypeOf.
        /// </summary>
        private bool checkExcludeClass(InheritanceManager inheritance, string classFullName)
        {
            if (excludeClassNames == null)
            {
                excludeClassNames = new ArrayList();
                string xpath = "Rules/ExcludeRules/Exclude[@NodeType=\"Class\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string mode = node.Attributes["Mode"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (mode == "TypeOf")
                    {
                        excludeClassNames.Add(val);
                    }
                }
            }
            return inheritance.IsTypeOf(classFullName, excludeClassNames);
        }

        /// <summary>
        /// Both namespace lists are filled in one pass, so the null test on excludeNamespaceNames
        /// alone guards the building of excludeNamespaceStarts too.
        /// </summary>
        private bool checkExcludeNamespace(string ns)
        {
            if (excludeNamespaceNames == null)
            {
                excludeNamespaceNames = new ArrayList();
                excludeNamespaceStarts = new ArrayList();
                string xpath = "Rules/ExcludeRules/Exclude[@NodeType=\"Namespace\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string mode = node.Attributes["Mode"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (mode == "NameIs")
                    {
                        excludeNamespaceNames.Add(val);
                    }
                    else if (mode == "StartsWith")
                    {
                        excludeNamespaceStarts.Add(val);
                    }

                }
            }
            // An exact name match is tried before any prefix test.
            bool retVal = excludeNamespaceNames.Contains(ns);

            if (!retVal)
            {
                foreach (string s in excludeNamespaceStarts)
                {
                    // A plain prefix test with no dot boundary: a StartsWith value of "Legacy"
                    // matches "Legacy.Data" and also "LegacyTools". String.StartsWith(string)
                    // compares with the current culture.
                    if (ns.StartsWith(s))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same inverted include rule as checkExcludeAssmFile, but it compares the full dotted
        /// class name and does no path stripping.
        /// </summary>
        private bool checkExcludeAssmClass(string classFullName, string assmName)
        {
            if (assmName == null)
                return false;
            if (includeAssmClassNames == null)
            {
                includeAssmClassNames = new Dictionary<string, ArrayList>();
                string xpath = "Rules/AssemblyIncludeRules/Include[@NodeType=\"Class\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string mode = node.Attributes["Assembly"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (!includeAssmClassNames.ContainsKey(mode))
                    {
                        includeAssmClassNames.Add(mode, new ArrayList());
                    }
                    includeAssmClassNames[mode].Add(val);
                }
            }
            return includeAssmClassNames.ContainsKey(assmName) && !includeAssmClassNames[assmName].Contains(classFullName);
        }

        /// <summary>
        /// Only Mode "TypeOf" entries for Field nodes count, and IsTypeOf decides whether the
        /// field's type matches one of them.
        /// </summary>
        public bool ShouldExcludeField(InheritanceManager inheritance, string className)
        {
            // A null type name returns false before the field-type list is built, so IsTypeOf
            // never sees a null name from here.
            if (className == null)
                return false;

            if (excludeFieldTypes == null)
            {
                excludeFieldTypes = new ArrayList();
                string xpath = "Rules/ExcludeRules/Exclude[@NodeType=\"Field\"]";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string mode = node.Attributes["Mode"].InnerText;
                    string val = node.Attributes["Value"].InnerText;
                    if (mode == "TypeOf")
                    {
                        excludeFieldTypes.Add(val);
                    }
                }
            }
            return inheritance.IsTypeOf(className, excludeFieldTypes);
        }

        /// <summary>
        /// Compares the given project name exactly with each File attribute value, with no path
        /// stripping or case folding.
        /// </summary>
        public bool ShouldLoadReferencesFromProject(string projectName)
        {
            if (projectName == null)
                return false;

            if (loadReferencesFromProject == null)
            {
                loadReferencesFromProject = new ArrayList();
                string xpath = "Rules/LoadReferencesFromProject/Project";
                foreach (XmlNode node in document.SelectNodes(xpath))
                {
                    string val = node.Attributes["File"].InnerText;
                    // Duplicate File values are skipped, though Contains would give the same
                    // answer with them present.
                    if (!loadReferencesFromProject.Contains(val))
                    {
                        loadReferencesFromProject.Add(val);
                    }
                }
            }
            return loadReferencesFromProject.Contains(projectName);
        }

        /// <summary>
        /// Builds a new list on every call, one NodeTypeRule per matching node in document order.
        /// Every attribute is optional: absent strings stay null, absent flags stay false, and Mode
        /// defaults to the empty string, not null.
        /// </summary>
        private ArrayList buildNodeRules(string xpath)
		{
			ArrayList arrForReturn = new ArrayList();

			foreach (XmlNode node in document.SelectNodes(xpath))
			{
				string assembly = null;
				string fileIs = null;
				string textIs = null;
				string typeIs = null;
				string memberIs = null;
                string targetType = null;
				ArrayList memberIsNot = null;
				string replaceWith = null;
				string add = null;
				bool excludeAssignment = false;
				string mode = "";
				bool replaceAll = false;
				string typeIsNot = null;
                bool separate = false;

				if (node.Attributes["Assembly"] != null)
				{
					assembly = node.Attributes["Assembly"].InnerText;
				}
				if (node.Attributes["TypeIs"] != null)
				{
					typeIs = node.Attributes["TypeIs"].InnerText;
				}
				if (node.Attributes["TypeIsNot"] != null)
				{
					typeIsNot = node.Attributes["TypeIsNot"].InnerText;
				}
				if (node.Attributes["MemberIs"] != null)
				{
					memberIs = node.Attributes["MemberIs"].InnerText;
				}
				if (node.Attributes["ReplaceWith"] != null)
				{
					replaceWith = node.Attributes["ReplaceWith"].InnerText;
				}
				if (node.Attributes["ReplaceAll"] != null)
				{
					// bool.Parse accepts "true" or "false" in any letter case and throws
					// FormatException on any other text, which would stop the whole list from
					// being built.
					replaceAll = bool.Parse(node.Attributes["ReplaceAll"].InnerText);
				}
				if (node.Attributes["Add"] != null)
				{
					add = node.Attributes["Add"].InnerText;
				}
				if (node.Attributes["FileIs"] != null)
				{
					fileIs = node.Attributes["FileIs"].InnerText;
				}
				if (node.Attributes["TextIs"] != null)
				{
					textIs = node.Attributes["TextIs"].InnerText;
				}
				if (node.Attributes["Mode"] != null)
				{
					mode = node.Attributes["Mode"].InnerText;
				}
				if (node.Attributes["ExcludeAssignments"] != null)
				{
					excludeAssignment = bool.Parse(node.Attributes["ExcludeAssignments"].InnerText);
				}
                if (node.Attributes["TargetType"] != null)
                {
                    targetType = node.Attributes["TargetType"].InnerText;
                }
                if (node.Attributes["MemberIsNot"] != null)
				{
					memberIsNot = new ArrayList();
					string members = node.Attributes["MemberIsNot"].InnerText;
					// Pipe-separated names become separate entries, so "Text|Value" gives ["Text",
					// "Value"]; an empty attribute gives a single empty-string entry rather than
					// an empty list.
					memberIsNot.AddRange(members.Split('|'));
				}
                if (node.Attributes["Separate"] != null)
                {
                    separate = bool.Parse(node.Attributes["Separate"].InnerText);
                }
                // Arguments follow the constructor's parameter order, not field order; assembly is
                // passed eleventh.
                arrForReturn.Add(new NodeTypeRule(typeIs, memberIs, replaceWith, add, replaceAll, fileIs, textIs, mode,
                    excludeAssignment, memberIsNot, assembly, typeIsNot, targetType, separate));
			}
			return arrForReturn;
		}
	}

	/// <summary>
	/// A value type, so a rule taken out of an ArrayList is an unboxed copy and changing it leaves
	/// the stored rule unchanged. MemberIsNot is a reference, though, and that list is shared by
	/// every copy.
	/// </summary>
	struct NodeTypeRule
	{
		public string Assembly;
		public string FileIs;
		public string TextIs;
		public string TypeIs;
		public string MemberIs;
		public ArrayList MemberIsNot;
		public string ReplaceWith;
		public string Add;
		public string Mode;
		public bool ReplaceAll;
		public bool ExcludeAssignments;
		public string TypeIsNot;
        public string TargetType;
        public bool Separate;


		/// <summary>
		/// Parameter order differs from field order (typeIs first, assm eleventh), so callers must
		/// match positions with care; each parameter is copied into the field of the same meaning.
		/// </summary>
		public NodeTypeRule(string typeIs, string memberIs, string replaceWith, string add
			, bool replaceAll, string fileIs, string textIs, string mode, bool excludeAssignment, ArrayList memberIsNot, string assm, string typeIsNot, string targetType, bool separate)
		{
			TypeIs = typeIs;
			MemberIs = memberIs;
			MemberIsNot = memberIsNot;
			ReplaceWith = replaceWith;
			ReplaceAll = replaceAll;
			Add = add;
			FileIs = fileIs;
			TextIs = textIs;
			Mode = mode;
			ExcludeAssignments = excludeAssignment;
			Assembly = assm;
			TypeIsNot = typeIsNot;
            TargetType = targetType;
            Separate = separate;
        }
	}
}
