/*
 * Holds one registered class: its syntax node, compilation unit, source file, namespace and form
 * flags, plus a by-name index of its methods. Merge folds another declaration of the same class
 * into the stored ClassNode by appending each of its member collections. The stored node therefore
 * ends up with the members of every merged declaration, without any check for duplicates.
 * AddMethod groups methods with the same name into one MethodRepositoryItem.
 */
using System;
using System.Text;
using System.Collections;
using DDW;

namespace Ice.Norvetra.TranslationTool
{
    internal class ClassRepositoryItem
    {
        /// <summary>
        /// Bare class identifier without the namespace, taken from the first declaration
        /// registered.
        /// </summary>
        public string Name;
        public string NamespaceName;
        public CompilationUnitNode CompilationUnit;
        public bool IsForm;
        public bool IsUserControl;

        public ClassNode Class;
        public string FilePath;
        /// <summary>
        /// Keyed by the method's first name rendered as source; each value is a
        /// MethodRepositoryItem.
        /// </summary>
        public Hashtable MethodList = new Hashtable();

        public ClassRepositoryItem(CompilationUnitNode compilationUnitNode, ClassNode classNode, string namespaceName, bool isForm, bool isUserControl, string filePath)
        {
            this.Class = classNode;
            this.CompilationUnit = compilationUnitNode;
            this.IsForm = isForm;
            this.IsUserControl = isUserControl;

            this.Name = classNode.Name.Identifier;
            this.NamespaceName = namespaceName;
            this.FilePath = filePath;
        }

        /// <summary>
        /// Changes the stored ClassNode in place. CompilationUnit and FilePath still point at the
        /// first declaration.
        /// </summary>
        public void Merge(ClassNode otherClassNode)
        {
            Class.Structs.AddRange(otherClassNode.Structs);
            Class.Classes.AddRange(otherClassNode.Classes);
            Class.Delegates.AddRange(otherClassNode.Delegates);
            Class.Enums.AddRange(otherClassNode.Enums);
            Class.Constants.AddRange(otherClassNode.Constants);
            Class.Fields.AddRange(otherClassNode.Fields);
            Class.Properties.AddRange(otherClassNode.Properties);
            Class.Constructors.AddRange(otherClassNode.Constructors);
            Class.Methods.AddRange(otherClassNode.Methods);
            Class.Operators.AddRange(otherClassNode.Operators);
            Class.Indexers.AddRange(otherClassNode.Indexers);
            Class.Events.AddRange(otherClassNode.Events);
            Class.FixedBuffers.AddRange(otherClassNode.FixedBuffers);
            Class.Destructors.AddRange(otherClassNode.Destructors);
        }

        public void AddMethod(MethodNode methodNode)
        {
            StringBuilder sb = new StringBuilder();
            // Only the first entry of Names forms the key, so every method with the same first
            // name shares one entry.
            methodNode.Names[0].ToSource(sb);
            string methodName = sb.ToString();
            if (MethodList.Contains(methodName))
            {
                MethodRepositoryItem methodItem = (MethodRepositoryItem)MethodList[methodName];
                methodItem.Add(methodNode);
            }
            else
            {
                MethodRepositoryItem methodItem = new MethodRepositoryItem(methodNode);
                MethodList.Add(methodName, methodItem);
            }
        }
    }
}
