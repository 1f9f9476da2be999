/*
 * Two plain records that pair a parsed compilation unit with a namespace name. One is for an enum
 * declaration; the other is for a compilation unit whose namespace declares no classes, together
 * with its file path.
 */
using DDW;

namespace Ice.Norvetra.TranslationTool
{
    internal class EnumRepositoryItem
    {
        public CompilationUnitNode CompilationUnit;
        public EnumNode TheEnum;
        public string Name;
        public string NamespaceName;

        public EnumRepositoryItem(CompilationUnitNode compilationUnitNode, EnumNode enumNode, string namespaceName)
        {
            this.TheEnum = enumNode;
            this.CompilationUnit = compilationUnitNode;
            this.NamespaceName = namespaceName;
            // Bare enum identifier without the namespace.
            this.Name = enumNode.Name.Identifier;
        }
    }

    internal class CompilationUnitItem
    {
        public CompilationUnitNode CompilationUnit;
        /// <summary>
        /// Empty string when the namespace has no name.
        /// </summary>
        public string NamespaceName;
        public string FilePath;

        public CompilationUnitItem(CompilationUnitNode compilationUnitNode, string namespaceName, string filePath)
        {
            this.CompilationUnit = compilationUnitNode;
            this.NamespaceName = namespaceName;
            this.FilePath = filePath;
        }
    }
}
