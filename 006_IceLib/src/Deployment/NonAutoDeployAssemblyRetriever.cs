using System;
using System.Reflection;
using Ice.Lib.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// This class is used to retrieve assemblies, generally <see cref="MethodBase"/> and <see cref="Type"/> 
    /// objects by string paths. This assembly retriever does not allow auto deployment of assemblies, it 
    /// will only return assemblies that are already deployed for the current customization.
    /// </summary>
    public class NonAutoDeployAssemblyRetriever : AutoDeployAssemblyRetrieverBase, IAssemblyRetriever
    {
        /// <summary>
        /// Build an instance of <see cref="NonAutoDeployAssemblyRetriever" />.
        /// </summary>
        /// <param name="retrieverState">Object that maintains all the <see cref="AutoDeployRetrieverState"/> information.</param>
        /// <param name="customizationName">Name of the customization that the retriever should reflect upon.</param>        
        public NonAutoDeployAssemblyRetriever(AutoDeployRetrieverState retrieverState, string customizationName) :
            base(retrieverState, customizationName)
        {
        }

        /// <summary>
        /// Does nothing, as this retriever does not deploy any files.
        /// </summary>
        public override void EnsureRequiredFilesAreDeployed()
        {
        }

        /// <summary>
        /// Retrieve an assembly. If the assembly is already deployed for the customization, this will 
        /// return the assembly. If the assembly is not deployed for the customization then null will 
        /// be returned.
        /// </summary>
        /// <param name="assemblyIdentifier">Used to identify the assembly, this is generally the assembly file path.</param>
        /// <returns>The loaded assembly, or null if the assembly could not be loaded.</returns>
        public Assembly RetrieveAssembly(string assemblyIdentifier)
        {
            // Null, empty and whitespace-only identifiers are all rejected before the manifest
            // lookup.
            if (string.IsNullOrWhiteSpace(assemblyIdentifier))
            {
                throw new ArgumentException("Value cannot be an empty.", "assemblyIdentifier");
            }

            var assemblyState = this.RetrieverState.Manifests.GetAssemblyState(
                this.CustomizationName,
                assemblyIdentifier);
            // The state is a flag set, so other bits such as NeedsAssociatedFiles may be set
            // alongside Deployed. Without Deployed nothing is deployed and null is returned.
            if ((assemblyState & AutoDeployAssemblyState.Deployed) == AutoDeployAssemblyState.Deployed)
            {
                Assembly assembly = AutoDeployAssemblyRetrieverBase.GetDeployedAssemblyOrThrowException(
                    this.RetrieverState.DeploymentPath,
                    assemblyIdentifier);

                // If marked "needs associated files", get associated files.
                // Otherwise do nothing as needed files are already deployed.
                if ((assemblyState & AutoDeployAssemblyState.NeedsAssociatedFiles) ==
                    AutoDeployAssemblyState.NeedsAssociatedFiles)
                {
                    // Runs only while the flag is set. On success the state becomes Deployed
                    // alone, so later calls skip this step.
                    this.GetAssociatedAssembliesAndFlagAsDeployed(assemblyIdentifier, assembly);
                }

                return assembly;
            }

            return null;
        }

        /// <summary>
        /// Gets the assemblies associated with another assembly and flags the assembly as deployed.
        /// </summary>
        /// <param name="assemblyIdentifier">The other assembly.</param>
        /// <param name="assembly">The assembly being retrieved.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unknown exceptions")]
        private void GetAssociatedAssembliesAndFlagAsDeployed(string assemblyIdentifier, Assembly assembly)
        {
            RetrieverState.BeginRetrieve();
            // The state returns to Deployed only if TryRetrieveAssociatedAssemblies returns
            // without throwing. Otherwise the exception propagates, the flag remains and the next
            // retrieval tries again.
            try
            {
                // try to retrieve associated assembly
                TryRetrieveAssociatedAssemblies(assembly);

                // now assembly has retrieved associated assembly fine, mark assembly as deployed
                RetrieverState.Manifests.SetAssemblyState(this.CustomizationName, assemblyIdentifier, AutoDeployAssemblyState.Deployed);
            }
            finally
            {
                // This is in finally so every BeginRetrieve is matched by EndRetrieve, even when
                // retrieval throws.
                RetrieverState.EndRetrieve();
            }
        }
    }
}
