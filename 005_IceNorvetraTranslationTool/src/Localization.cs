using System.Reflection;
using System.Resources;
using System.Security;
using System.Globalization;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Specialized;

namespace Ice.Norvetra.TranslationTool
{
    public class Localization
    {
        /// <summary>
        /// Returns a ResourceManager for the first manifest resource whose name ends in the given
        /// name plus .resources, ignoring case; the default name is strings. Returns null when none
        /// match.
        /// </summary>
        private static ResourceManager GetResourceManager(Assembly asm, string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                resourceName = "strings";
            ResourceManager retVal = null;
            string subend = resourceName.ToLower() + ".resources";
            string[] resources = asm.GetManifestResourceNames();
            foreach (string s in resources)
            {
                if (s.ToLower().EndsWith(subend))
                {
                    // Removes the 10-character ".resources" suffix, because ResourceManager
                    // expects the base name.
                    retVal = new ResourceManager(s.Substring(0, s.Length - 10), asm);
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Gets a Hashtable containing all Strings.resx strings in the assembly and for the current culture
        /// </summary>
        /// <param name="asmFile">Full path to the assembly file</param>
        /// <returns></returns>
        internal static Hashtable GetAssemblyStrings(string asmFile)
        {
            // Any load failure, such as a missing or invalid file, returns null rather than an
            // empty table.
            try
            {
                return GetAssemblyStrings(Assembly.LoadFrom(asmFile));
            }
            catch
            { }
            return null;
        }
        /// <summary>
        /// Gets a Hashtable containing all strings.resx strings in the assembly and for the current culture
        /// </summary>
        /// <param name="asm">Assembly object</param>
        /// <returns></returns>
        internal static Hashtable GetAssemblyStrings(Assembly asm)
        {
            Hashtable hashText = new Hashtable();
            ResourceManager rm = GetResourceManager(asm, "Strings");
            if (rm == null) return hashText;
            // Uses the current UI culture and can fall back to parent cultures. Only string values
            // are copied, and the first value for each key is kept.
            ResourceSet set = rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
            if (set == null) return hashText;
            string value = null;
            IDictionaryEnumerator e = set.GetEnumerator();
            while (e.MoveNext())
            {
                value = e.Value as string;
                if (value != null)
                {
                    if (!hashText.ContainsKey(e.Key as string))
                        hashText.Add(e.Key as string, value);
                }
            }
            return hashText;
        }
        /// <summary>
        /// Returns a string with GetString functions getting replaced with the proper name (GetAssmString, /GetAssmStringFmt)
        /// and a reference to the assembly added.
        /// </summary>
        /// <param name="asmName">Assembly the script contains references to</param>
        /// <param name="script">Script to be checked</param>
        /// <param name="assemblyFolder">bin folder where the assemblies are</param>
        /// <param name="dictAssemblyList">Running list of assemblies that need to be added to the script to make the calls to GetAssmString work</param>
        /// <returns></returns>
        internal static StringBuilder RegisterGetStrings(string asmName, StringBuilder script, string assemblyFolder, StringDictionary dictAssemblyList)
        {
            return new StringBuilder(RegisterGetStrings(asmName, script.ToString(), assemblyFolder, dictAssemblyList));
        }

        /// <summary>
        /// Returns a string with GetString functions getting replaced with the proper name (GetAssmString, /GetAssmStringFmt)
        /// and a reference to the assembly added.
        /// </summary>
        /// <param name="asmName">Assembly the script contains references to</param>
        /// <param name="script">Script to be checked</param>
        /// <param name="assemblyFolder">bin folder where the assemblies are</param>
        /// <param name="dictAssemblyList">Running list of assemblies that need to be added to the script to make the calls to GetAssmString work</param>
        /// <returns></returns>
        internal static string RegisterGetStrings(string asmName, string script, string assemblyFolder, StringDictionary dictAssemblyList)
        {
            // The work is done once per assembly: after asmName is listed in dictAssemblyList,
            // later scripts for the same assembly come back unchanged.
            if (!string.IsNullOrEmpty(script) && !dictAssemblyList.ContainsKey(asmName.ToLower()) &&
                        script.ToLower().Contains("epistring.getstring("))
            {
                string tmpScript = script;
                Hashtable assemblyStrings = GetAssemblyStrings(Path.Combine(assemblyFolder, asmName + ".dll"));
                if (assemblyStrings != null && assemblyStrings.Count > 0)
                {
                    // A script already containing this.GetString still gets the assembly listed,
                    // even if nothing is replaced.
                    bool needAssm = script.Contains("this.GetString");
                    bool replaced = false;
                    // The field group is \w*, so a name with other characters, or a non-literal
                    // argument, is not matched or rewritten.
                    Regex reg = new Regex("LormevexString.GetString((Fmt)*)[(]\"(?<field>(\\w*))\"");
                    for (Match match = reg.Match(script); match.Success; match = match.NextMatch())
                    {
                        string strName = match.Result("${field}");
                        if (assemblyStrings.ContainsKey(strName))
                        {
                            // Finds the nearest ".prototype=new " before the call to decide
                            // whether the code belongs to a class derived from LormevexBaseAdapter. The
                            // 15 is the length of that marker.
                            string classDef0 = script.Substring(0, match.Index);
                            string classDef1 = script.Substring(classDef0.LastIndexOf(".prototype=new ") + 15);
                            bool inAdapter = classDef1.StartsWith("LormevexBaseAdapter");
                            needAssm = true;
                            replaced = true;
                            string orgScript = script.Substring(match.Index, match.Length);
                            if (inAdapter)
                            {
                                string repScript = orgScript.Replace("LormevexString.", "this.");
                                // Replaces every occurrence of the matched call text, not only
                                // this match. Matches still come from the original script, so
                                // their positions stay valid.
                                tmpScript = tmpScript.Replace(orgScript, repScript);
                            }
                            else
                            {
                                string repScript = orgScript.Replace(".GetStringFmt", ".GetAssmStringFmt").Replace(".GetString", ".GetAssmString");
                                // Outside adapters the call is renamed to the assembly form, and
                                // the assembly name is added as an extra argument.
                                tmpScript = tmpScript.Replace(orgScript, repScript + "," + "\"" + asmName + "\"");
                            }
                        }
                    }
                    if (needAssm)
                        dictAssemblyList.Add(asmName.ToLower(), asmName);
                    if (replaced)
                        script = tmpScript;
                }
            }
            return script;
        }

        /// <summary>
        /// Builds a script to be used when defining strings in the client side script that are resource dependent (ie: LormevexString.GetString("stringname"))
        /// </summary>
        /// <param name="dictAssemblyList">Dictionary of assemblies a script file will be requested for</param>
        /// <returns></returns>
        public static StringBuilder BuildAdapterRefStringsScript(params StringDictionary[] dictAssemblyList)
        {
            StringDictionary dict = new StringDictionary();
            foreach (StringDictionary dictAssmList in dictAssemblyList)
            {
                if (dictAssmList != null)
                    foreach (DictionaryEntry de in dictAssmList)
                    {
                        if (!dict.ContainsKey(de.Key.ToString()))
                            dict.Add(de.Key.ToString(), de.Value.ToString());
                    }
            }

            StringBuilder str = new StringBuilder();
            foreach (DictionaryEntry de in dict)
            {
                //The message file is stored in the DataStructures.config.LS.xml file by populating a variable called Global.MessagesStore[string],
                //where string is a key we decide here and then clientside will use that key to find consolidated .config.LS.xml file.
                string tmpKey = "msg." + de.Value.ToString().ToLower() + ".xml";
                str.AppendLine(string.Format("Global.MessagesStore[\"{0}\"]=<%=GetStringsList(\"{1}\")%>;", tmpKey, de.Value.ToString().ToLower()));
            }
            return str;
        }
    }
}
