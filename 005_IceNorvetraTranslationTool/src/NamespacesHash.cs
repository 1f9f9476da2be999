/*
 * Builds the namespace index used to resolve names: a Hashtable keyed by namespace, optionally
 * prefixed with an extern alias, whose values are tables mapping type names to Types and child
 * segments to child namespace names. Construction loads every referenced assembly plus extra
 * references from TypeInformation, extracts their types, and then does the same for the given
 * assembly. It also gathers extension methods into a table keyed by method name and extended type.
 * Assemblies that do not load by name are searched for in directories collected in a static
 * hint-path list, which the AssemblyResolve handler also uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// Top-level keys are full namespace names; each value table is filled by extract.
    /// </summary>
    internal class NamespacesHash : Hashtable
    {
        /// <summary>
        /// IsReflection marks references found on the assembly itself, as opposed to those added
        /// from TypeInformation.
        /// </summary>
        internal struct AssemblyReference
        {
            public System.Reflection.AssemblyName AssemblyName;
            public bool IsReflection;
        }

        /// <summary>
        /// Static, so directories found by one instance stay available to every later instance and
        /// to the resolve handler.
        /// </summary>
        private static List<string> _assemblyLoadHintPaths = null;
        public static List<string> AssemblyLoadHintPaths
        {
            get
            {
                if (_assemblyLoadHintPaths == null)
                {
                    _assemblyLoadHintPaths = new List<string>();
                }
                return _assemblyLoadHintPaths;
            }
        }

        #region Constructors
        /// <summary>
        /// Method name mapped to a table of extended-type full name to MethodInfo.
        /// </summary>
        private Hashtable extendedMethodsHash = new Hashtable();
        private Hashtable baseNamesHash = new Hashtable();

        public NamespacesHash(System.Reflection.Assembly assm)
            : base()
        {
            // Subscribed before build so that dependencies requested while loading references can
            // be found in the hint paths.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            build(assm);
        }
        #endregion

        public Hashtable ExtendedMethodsHash { get { return extendedMethodsHash; } }
        public Hashtable BaseNamesHash { get { return baseNamesHash; } }

        private void build(Assembly assm)
        {
            // References of the given assembly come first; extra references are added only when no
            // reflected reference has the same simple name.
            System.Reflection.AssemblyName[] referenceAssemblies = assm.GetReferencedAssemblies();

            // Create a consolidated list of all references: 1. auto-discovered by Reflection, and 2. known by TypeInformation
            List<AssemblyReference> allReferenceAssemblies = new List<AssemblyReference>();
            foreach (System.Reflection.AssemblyName assmName in referenceAssemblies)
            {
                allReferenceAssemblies.Add(new AssemblyReference() { AssemblyName = assmName, IsReflection = true });
            }
            foreach (System.Reflection.AssemblyName assemblyName in TypeInformation.AssemblyReferences)
            {               
                bool alreadyExists = referenceAssemblies.Any(assembly => assembly.Name == assemblyName.Name);
                if (!alreadyExists)
                {
                    allReferenceAssemblies.Add(new AssemblyReference() { AssemblyName = assemblyName, IsReflection = false });
                }
            }

            //TRANSLATION: Build all of the name spaces.
            foreach (AssemblyReference assmReference in allReferenceAssemblies)
            {
                // References are extracted before the given assembly, and because type entries
                // keep their first registration, a reference type wins over a same-named type in
                // the same namespace.
                buildReferenceAssembly(assmReference.AssemblyName, assmReference.IsReflection);
            }
            
            //TRANSLATION: build the current assembly that is different between BPMs, User Dlls, and Reports.
            extract(assm);
            // Extension methods of the given assembly are registered after those of its
            // references.
            getExtensionMethods(assm);
        }

        /// <summary>
        /// Loads one referenced assembly and indexes it, first by its name and then from each hint
        /// path as "&lt;Name&gt;.dll". An assembly that cannot be found is skipped without
        /// indexing.
        /// </summary>
        private void buildReferenceAssembly(AssemblyName name, bool reflectionAssembly)
        {
            System.Reflection.Assembly child;
            // A code base contributes its directory as a hint path, which then also applies to
            // every later reference.
            if (name.CodeBase != null)            //This only checks for loading by codeBase and LormevexUserDlls, reports doesn't always work with this!!!
            {
                string baseDir = Path.GetDirectoryName(new Uri(name.CodeBase).LocalPath);
                if (!AssemblyLoadHintPaths.Contains(baseDir))
                {
                    AssemblyLoadHintPaths.Add(baseDir);
                }
            }

            //1. Let the Default AssemblyResolve occur
            child = loadAssembly(name.FullName, (AssemblyLoadHintPaths.Count == 0 && reflectionAssembly));

            //2. Use the AssemblyLoadHintPaths we have collected along the way (including #1)
            if (child == null && AssemblyLoadHintPaths.Count > 0)
            {
                for (int i = 0; i < AssemblyLoadHintPaths.Count; i++)
                {
                    // Load errors are surfaced only from the last hint path, so earlier
                    // directories can fail quietly during probing.
                    bool lastPass = (i + 1) >= AssemblyLoadHintPaths.Count;
                    string fullFileNameHint = Path.Combine(AssemblyLoadHintPaths[i], name.Name + ".dll");
                    child = loadAssembly(fullFileNameHint, lastPass);

                    if (child != null)
                        break;
                }
            }

            if (child != null)
            {
                extract(child);
                getExtensionMethods(child);
            }
        }

        /// <summary>
        /// A rooted path loads from that file; anything else loads by assembly name. On failure it
        /// returns null, and it rethrows only file-load and file-not-found errors, and only when
        /// throwEx is set.
        /// </summary>
        private Assembly loadAssembly(string assemblyName, bool throwEx)
        {
            Assembly child = null;
            try
            {
                if (Path.IsPathRooted(assemblyName))
                {
                    child = Assembly.LoadFrom(assemblyName);        //Requires a rooted Path CodeBase or Path.Combine(baseDir,assemblyName+".dll")
                }
                else
                {
                    child = Assembly.Load(assemblyName);            //Requires an AssemblyName string or Path
                }
            }
            catch(Exception ex)
            {
                if ((ex is System.IO.FileLoadException || ex is System.IO.FileNotFoundException) && throwEx)  //After probing don't surface these error for all
                {
                    throw ex;
                }
            }
            return child;
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly target = null;
            for (int i = 0; i < AssemblyLoadHintPaths.Count && target == null; i++)
            {
                // The simple name is the text before the first comma, e.g. "Foo, Version=..."
                // probes "Foo.dll" in each hint directory until one exists.
                string fullFileNameHint = Path.Combine(AssemblyLoadHintPaths[i], args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll");
                if (System.IO.File.Exists(fullFileNameHint))
                {
                    target = System.Reflection.Assembly.LoadFrom(fullFileNameHint);
                }                    
            }  
            return target;
        }
        
        /// <summary>
        /// Indexes every type of assm under its namespace and links each parent namespace table to
        /// its child segments.
        /// </summary>
        private void extract(System.Reflection.Assembly assm)
        {
            Hashtable tmpHash;
            string aliasKey = "";
            string assmName = assm.GetName().Name;

            // Apply any assembly aliases to the namspace hash keys which causes .NETs extern alias functionality to work
            if (TypeInformation.AssemblyAliases.ContainsKey(assmName))
            {
                // With an alias, keys take the "alias::" prefix, e.g. "alias::System.Data".
                aliasKey = TypeInformation.AssemblyAliases[assmName].ToString() + "::";
            }

            System.Type[] types = assm.GetTypes();

            foreach (System.Type type in types)
            {
                // Types whose full name starts with this prefix are left out of the index.
                if (!type.FullName.StartsWith("Ice.Lib.WellKnown"))
                {
                    // Types without a namespace are filed under "DefaultNamespace".
                    string namespaceName = type.Namespace ?? "DefaultNamespace";
                    string typeName = type.Name;                                        //Product                    
                    if (namespaceName != null)
                    {
                        //Get Key from NamespacesHash
                        if (!this.Contains(aliasKey + namespaceName))
                        {
                            tmpHash = new Hashtable();
                            this.Add(aliasKey + namespaceName, tmpHash);
                        }
                        else
                        {
                            tmpHash = (Hashtable)this[aliasKey + namespaceName];
                        }
                        // Duplicate type names in one namespace keep the first type registered.
                        if (!tmpHash.Contains(typeName))
                        {
                            tmpHash.Add(typeName, type);
                        }

                        // For "System.ServiceModel.Channels" this ensures tables for "System",
                        // "System.ServiceModel" and the full name, adding "ServiceModel" to
                        // "System.ServiceModel" in the first and "Channels" to the full name in
                        // the second.
                        string[] namespaceArry = namespaceName.Split(new char[] { '.' });
                        string currNamespace = "";
                        foreach (string part in namespaceArry)
                        {
                            string prevNamespace = currNamespace;
                            if (currNamespace != "")
                            {
                                currNamespace = currNamespace + ".";
                            }
                            currNamespace = currNamespace + part;        //System.ServiceModel.Channels.MessageHeader
                            if (!this.Contains(aliasKey + currNamespace))
                            {
                                this.Add(aliasKey + currNamespace, new Hashtable());
                            }
                            if (prevNamespace != "")
                            {
                                tmpHash = (Hashtable)this[aliasKey + prevNamespace];
                                if (!tmpHash.Contains(part))
                                {
                                    // The stored value is the child's full namespace without the
                                    // alias prefix.
                                    tmpHash.Add(part, currNamespace);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects methods marked with ExtensionAttribute from sealed, non-generic, top-level
        /// types, which covers static classes.
        /// </summary>
        private void getExtensionMethods(Assembly assembly)
        {
            var methods = from type in assembly.GetTypes()
                          where type.IsSealed && !type.IsGenericType && !type.IsNested
                          from method in type.GetMethods(BindingFlags.Static
                              | BindingFlags.Public | BindingFlags.NonPublic)
                          where method.IsDefined(typeof(ExtensionAttribute), false)
                          select method;

            foreach (MethodInfo method in methods)
            {
                // The key is the normalized name of the first parameter's type; e.g. an open
                // IEnumerable<TSource> parameter has no FullName and becomes
                // "System.Collections.Generic.IEnumerable`1".
                string parametersHash = getTypeFullName(method.GetParameters()[0].ParameterType);
                if (!extendedMethodsHash.Contains(method.Name))
                {
                    extendedMethodsHash.Add(method.Name, new Hashtable());
                }
                Hashtable table = (Hashtable)extendedMethodsHash[method.Name];
                // For a given method name and extended type, only the first method found is kept,
                // so later overloads and duplicates are ignored.
                if (!table.Contains(parametersHash))
                {
                    table.Add(parametersHash, method);
                }
            }    
        }

        /// <summary>
        /// Same normalization as NameItem.getTypeFullName, but without registering anything in a
        /// names table.
        /// </summary>
        private string getTypeFullName(System.Type type)
        {
            //used to not pull anything other than public types, so for GenericTypes that would be Nested Types which is private
            string fullName = type.FullName;
            //try for edge cases where fullName is null on GenericParameters
            if (fullName == null)
            {
                fullName = type.Namespace + "." + type.Name;
            }
            // Nested "Outer+Inner" becomes "Outer.Inner".
            if (fullName.EndsWith("+" + type.Name))
            {
                fullName = fullName.Substring(0, fullName.Length - type.Name.Length - 1) + "." + type.Name;
            }
            // Closed generic argument lists are removed, while array names ending in "[]" stay
            // unchanged.
            if (fullName.Contains("[") && !fullName.EndsWith("[]") && fullName.Contains("`"))
            {
                fullName = fullName.Substring(0, fullName.IndexOf("["));
            }
            return fullName;
        }
    }
}
