/*
 * Collects parsed class syntax trees into two sorted lists keyed by inheritance path: one for form
 * classes and one for all other classes. It also keeps a list of compilation units that have a
 * declared namespace with no classes in it. Register walks the default namespace and then each
 * declared namespace of a compilation unit, and calls RegisterClass for every class it finds.
 * RegisterClass asks RulesManager for the sort key and for the form, user-control and lib-form
 * status of the class. It merges declarations that share a key into one item and indexes the
 * class's methods by name. IsAppBuilt turns true once any registered class is an app control panel
 * by the rules, and nothing resets it.
 */
using System;
using System.Text;
using System.Collections;
using DDW;

namespace Ice.Norvetra.TranslationTool
{
    class ClassRepository
    {
        /// <summary>
        /// Keyed by the inheritance path returned by RulesManager, so enumeration follows key
        /// order. Each value is a ClassRepositoryItem.
        /// </summary>
        private SortedList nonFormClasses = new SortedList();
        /// <summary>
        /// Holds forms that are not lib forms. Lib forms go to nonFormClasses, although their item
        /// still has IsForm set.
        /// </summary>
        private SortedList formClasses = new SortedList();
        /// <summary>
        /// Holds CompilationUnitItem entries from RegisterCompilationUnit.
        /// </summary>
        private ArrayList danglingCompilationUnits = new ArrayList();

        private bool isAppBuilt; // points to app ctrl panel

        public bool IsAppBuilt
        {
            get { return isAppBuilt; }
        }

        public SortedList FormClassesList
        {
            get { return this.formClasses; }
            set { this.formClasses = value; }
        }

        public SortedList NonFormClassesList
        {
            get { return this.nonFormClasses; }
            set { this.nonFormClasses = value; }
        }

        public ArrayList DanglingCompilationUnits
        {
            get { return this.danglingCompilationUnits; }
            set { this.danglingCompilationUnits = value; }
        }

        /// <summary>
        /// Only declared namespaces are checked for emptiness. A default namespace with no classes
        /// adds nothing.
        /// </summary>
        public void Register(CompilationUnitNode cu, RulesManager rulesManager, string filePath)
        {
            foreach (ClassNode classNode in cu.DefaultNamespace.Classes)
            {
                RegisterClass(cu, cu.DefaultNamespace, classNode, rulesManager, filePath);
            }
            foreach (NamespaceNode namespaceNode in cu.Namespaces)
            {
                foreach (ClassNode classNode in namespaceNode.Classes)
                {
                    RegisterClass(cu, namespaceNode, classNode, rulesManager, filePath);
                }
                if (namespaceNode.Classes.Count == 0)
                {
                    // A namespace that declares no classes is still recorded, so its compilation
                    // unit is kept for later use.
                    RegisterCompilationUnit(cu, namespaceNode, filePath);
                }
            }
        }

        /// <summary>
        /// The namespace name is rendered back to source text; it is an empty string when the
        /// namespace has no name.
        /// </summary>
        public void RegisterCompilationUnit(CompilationUnitNode cu, NamespaceNode ns, string filePath)
        {
            StringBuilder sb = new StringBuilder();
            string namespaceName = "";
            if (ns.Name != null)
            {
                ns.Name.ToSource(sb);
                namespaceName = sb.ToString();
            }

            CompilationUnitItem item = new CompilationUnitItem(cu, namespaceName, filePath);
            this.danglingCompilationUnits.Add(item);
        }

        public void RegisterClass(CompilationUnitNode cu, NamespaceNode ns, ClassNode classNode, RulesManager rulesManager, string filePath)
        {
            StringBuilder sb = new StringBuilder();
            // The class name is qualified with the namespace when there is one. For example,
            // namespace "A.B" and class "Form1" give "A.B.Form1"; without a namespace the name
            // stays "Form1".
            string shortClassName = classNode.Name.Identifier;
            string namespaceName = "";
            if (ns.Name != null)
            {
                ns.Name.ToSource(sb);
                namespaceName = sb.ToString();

                shortClassName = namespaceName + "." + classNode.Name.Identifier;
            }

            // The inheritance path becomes the sort key, so it decides both the order and which
            // declarations merge into one item.
            string className = rulesManager.Inheritance.GetInheritancePath(shortClassName);

            // "Launch" ending up somehow on the form ___ base start
            if (classNode.Name.Identifier == "Launch")
            {
                // The prefix changes only the sort key. The stored item's Name remains the bare
                // identifier.
                className = "zzz." + className;
            }
            // "SqlDataTypeUtilityBase" also ending up where we don't like it
            if (classNode.Name.Identifier == "SqlDataTypeUtilityBase")
            {
                className = "___." + className;
            }

            bool isForm = rulesManager.IsForm(shortClassName);
            bool isUserControl = rulesManager.IsUserControl(shortClassName);
            if (rulesManager.IsAppCtrlPanel(shortClassName))
            {
                this.isAppBuilt = true;
            }

            // Starts from the non-form list and switches to the form list only for forms that are
            // not lib forms.
            SortedList compHolder = nonFormClasses;
            if (isForm)
            {
                if (!rulesManager.IsLibForm(shortClassName))
                {
                    compHolder = formClasses;
                }
            }

            ClassRepositoryItem repositoryItem;
            // A second declaration with the same key is merged into the first item. The first item
            // keeps its compilation unit, namespace and file path.
            if (compHolder.Contains(className))
            {
                repositoryItem = (ClassRepositoryItem)compHolder[className];
                repositoryItem.Merge(classNode);
            }
            else
            {
                repositoryItem = new ClassRepositoryItem(cu, classNode, namespaceName, isForm, isUserControl, filePath);
                compHolder.Add(className, repositoryItem);
            }

            // Runs for new items and for merged ones alike, so MethodList gathers methods from
            // every declaration with this key.
            foreach (MethodNode methodNode in classNode.Methods)
            {
                repositoryItem.AddMethod(methodNode);
            }
        }
    }
}
