/*
 * Base for retrievers that deploy an assembly's required files into a local deployment folder,
 * where all retrievers share one AutoDeployRetrieverState. Subclasses supply
 * EnsureRequiredFilesAreDeployed. TryRetrieveAssociatedAssemblies takes each name from
 * GetAssociatedAssemblyNames and passes it to the shared composite retriever held in that state,
 * so whichever retriever handles that name fetches it. GetDeployedAssemblyOrThrowException loads a
 * named file from the deployment folder and turns a null result into an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Ice.Lib.Deployment
{
    public abstract class AutoDeployAssemblyRetrieverBase
    {
        private readonly string customizationName;

        private readonly AutoDeployRetrieverState retrieverState;

        protected AutoDeployAssemblyRetrieverBase(
            AutoDeployRetrieverState retrieverState,
            string customizationName)
        {
            if (retrieverState == null)
            {
                throw new ArgumentNullException("retrieverState");
            }
            else if ((customizationName != null) && (customizationName.Trim().Length == 0))
            {
                throw new ArgumentException("Value cannot be an empty string.", "customizationName");
            }

            this.retrieverState = retrieverState;
            this.customizationName = customizationName;
        }

        public string CustomizationName => customizationName;

        public AutoDeployRetrieverState RetrieverState => retrieverState;

        /// <summary>
        /// Lazy iterator, so nothing is read until it is enumerated and a null assembly fails only
        /// then. It yields the simple name of every referenced assembly first, then each
        /// attribute's file name, so the same name can appear twice.
        /// </summary>
        public static IEnumerable<string> GetAssociatedAssemblyNames(Assembly assembly)
        {
            foreach (AssemblyName assemblyName in assembly.GetReferencedAssemblies())
            {
                yield return assemblyName.Name;
            }

            // Passing false leaves resource modules out of the attribute search.
            foreach (Module module in assembly.GetModules(false))
            {
                var mods = Attribute.GetCustomAttributes(
                    module,
                    typeof(AssociatedDeploymentAssemblyAttribute));

                foreach (AssociatedDeploymentAssemblyAttribute attribute in mods)
                {
                    yield return attribute.FileName;
                }
            }
        }

        public static IEnumerable<string> GetAssociatedFileNames(Assembly assembly)
        {
            foreach (Module module in assembly.GetModules(false))
            {
                Attribute[] mods = Attribute.GetCustomAttributes(
                    module,
                    typeof(AssociatedDeploymentFileAttribute));

                foreach (AssociatedDeploymentFileAttribute attribute in mods)
                {
                    yield return attribute.FileName;
                }
            }
        }

        internal static Assembly GetDeployedAssemblyOrThrowException(
            string localDeployment,
            string assemblyFileName)
        {
            // Path.Combine discards localDeployment when assemblyFileName is rooted; for example,
            // "dep" and "a.dll" give "dep\a.dll".
            Assembly assembly = new FileNameBasedAssemblyRetriever()
                .RetrieveAssembly(Path.Combine(localDeployment, assemblyFileName));

            if (assembly == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        DeploymentResources.DeployedAssemblyMissing,
                        assemblyFileName));
            }

            return assembly;
        }

        public abstract void EnsureRequiredFilesAreDeployed();

        protected void TryRetrieveAssociatedAssemblies(Assembly assembly)
        {
            foreach (string fileName in GetAssociatedAssemblyNames(assembly))
            {
                // The returned assembly is discarded, and a name that yields nothing does not stop
                // the loop unless the call throws.
                RetrieverState.CompositeAutoRetriever.RetrieveAssembly(fileName);
            }
        }
    }
}
