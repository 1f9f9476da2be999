using System.Collections.Specialized;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// One assembly whose generated scripts a partial rebuild redoes: the target assembly, whether it
    /// is an application, its business object assembly and the contract assemblies it owns.
    /// </summary>
    internal class RebuildAssembly
    {
        public RebuildAssembly(string targetAssembly, bool isApp, string boAssembly, StringCollection contractAssemblies)
        {
            this.TargetAssembly = targetAssembly;
            this.IsApp = isApp;
            this.BOAssembly = boAssembly;
            this.ContractAssemblies = contractAssemblies;
        }

        public string TargetAssembly { get; private set; }

        public bool IsApp { get; private set; }

        public string BOAssembly { get; private set; }

        public StringCollection ContractAssemblies { get; set; }
    }
}
