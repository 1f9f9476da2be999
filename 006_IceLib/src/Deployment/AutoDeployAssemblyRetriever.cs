/*
 * Fetches assemblies and their associated files from a server deployment location into the local
 * deployment directory when they are requested, recording per-customization state in
 * RetrieverState.Manifests so that work already recorded is skipped. RetrieveAssembly filters the
 * identifier, then TryRetrieveAssemblyAndAssociatedFiles checks the manifest state, copies or
 * loads the assembly, and pulls in its associated assemblies and files.
 * EnsureRequiredFilesAreDeployed reads a core manifest from the server and copies the files it
 * lists. Each deployment path is bracketed by RetrieverState.BeginRetrieve and EndRetrieve, and
 * manifest state is read again after BeginRetrieve because another caller may have finished the
 * same work while this one waited.
 */
using Ice.Lib.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// Adds to the shared retriever state and customization name from the base class a server root
    /// whose URI scheme StreamHelperFactory accepts.
    /// </summary>
    public sealed class AutoDeployAssemblyRetriever : AutoDeployAssemblyRetrieverBase, IAssemblyRetriever
    {
        private const string AutoDeployCoreManifestFileName = "AutoDeployCoreManifest.xml";

        /// <summary>
        /// Root URI on the server; every file name is appended to it through
        /// StreamHelperBase.BuildUri before a stream helper is created.
        /// </summary>
        private readonly Uri serverDeployment;

        /// <summary>
        /// Constructs a new AutoDeployAssemblyRetriever.
        /// </summary>
        /// <param name="retrieverState"></param>
        /// <param name="customizationName"></param>
        /// <param name="serverDeployment">The server deployment directory. May NOT be null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="serverDeployment"/> is null</exception> 
        /// <exception cref="NotSupportedException">URI scheme is not supported</exception> 
        public AutoDeployAssemblyRetriever(AutoDeployRetrieverState retrieverState, string customizationName, Uri serverDeployment)
            : base(retrieverState, customizationName)
        {
            if (serverDeployment == null)
            {
                throw new ArgumentNullException("serverDeployment");
            }

            // The scheme is checked once here, so an unusable server location fails at
            // construction instead of at the first copy.
            if (!StreamHelperFactory.IsSupportedScheme(serverDeployment.Scheme))
            {
                throw new NotSupportedException(DeploymentResources.UsupportedUriScheme);
            }

            this.serverDeployment = serverDeployment;
        }

        /// <summary>
        /// Returns true if the given assembly should be deployed.
        /// </summary>
        /// <param name="assemblyIdentifier">The name of the assembly to check.</param>
        /// <returns>A value indicating if the given assembly should be deployed.</returns>
        public static bool ShouldDeployFile(string assemblyIdentifier)
        {
            // The identifier log4net, in any letter case, is reported as not deployable, so
            // RetrieveAssembly returns null for it.
            if (assemblyIdentifier.Equals("log4net", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Only bare names qualify: "Foo.dll" has an empty directory part and returns true,
            // while "lib\Foo.dll" returns false.
            return Path.GetDirectoryName(assemblyIdentifier).Length == 0;
        }

        public Uri ServerDeployment
        {
            get
            {
                return this.serverDeployment;
            }
        }

        /// <summary>
        /// Ensures that required files are deployed.
        /// </summary>
        public override void EnsureRequiredFilesAreDeployed()
        {
            var manifests = RetrieverState.Manifests;
            // Quick check outside the retrieval bracket; once the core manifest is marked deployed
            // for this customization nothing more is done.
            if (manifests.GetCoreManifestHasBeenDeployed(CustomizationName))
            {
                return;
            }

            RetrieverState.BeginRetrieve();
            try
            {
                //we could have waited while somone else was populating the list.  check again.
                //this logic must be inside the BeginRetrieve call so only one person tries to deploy at once.
                if (!manifests.GetCoreManifestHasBeenDeployed(CustomizationName))
                {
                    var autoDeployManifest = GetServerAutoDeployCoreManifest();
                    // Null means the server has no core manifest file; the customization is still
                    // marked deployed below, so the lookup is not repeated.
                    if (autoDeployManifest != null)
                    {
                        RetrieveAssociatedFilesWithWaitDialog(autoDeployManifest.DeployedFiles);
                    }

                    manifests.SetCoreManifestHasBeenDeployed(CustomizationName, true);
                }
            }
            finally
            {
                // EndRetrieve runs even when a copy throws, keeping the bracket paired; in that
                // case the deployed flag was never set, so a later call tries again.
                RetrieverState.EndRetrieve();
            }
        }

        /// <summary>
        /// Attempts to return the given assembly, deploying it if necessary.
        /// </summary>
        /// <param name="assemblyIdentifier">The name of the assembly to deploy.</param>
        /// <returns>The given assembly, or null if auto deploy failed to retrieve it.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="assemblyIdentifier"/> is null</exception>
        public Assembly RetrieveAssembly(string assemblyIdentifier)
        {
            if (assemblyIdentifier == null)
            {
                throw new ArgumentNullException("assemblyIdentifier");
            }

            // Whitespace-only names such as "  " count as empty after trimming.
            if (assemblyIdentifier.Trim().Length == 0)
            {
                throw new ArgumentException("Value cannot be an empty string.", "assemblyIdentifier");
            }

            if (!ShouldDeployFile(assemblyIdentifier))
            {
                return null;
            }

            return TryRetrieveAssemblyAndAssociatedFiles(assemblyIdentifier);
        }

        /// <summary>
        /// Retrieves associated files manually.  Should only be used lazily (as associated files are needed) if RequiredFilesAreDeployed is false.
        /// </summary>
        /// <param name="associatedFiles">The list of associated files to retrieve.</param>
        public void RetrieveAssociatedFilesWithWaitDialog(IEnumerable<string> associatedFiles)
        {
            // Wraps the copies in the retrieval bracket; files already recorded in the manifest
            // are skipped inside TryRetrieveAssociatedFile.
            RetrieverState.BeginRetrieve();
            try
            {
                RetrieveAssociatedFiles(associatedFiles);
            }
            finally
            {
                RetrieverState.EndRetrieve();
            }
        }

        private AutoDeployManifest GetServerAutoDeployCoreManifest()
        {
            // Builds the URI of the core manifest file directly under the server deployment root.
            var helper = StreamHelperFactory.Create(StreamHelperBase.BuildUri(this.ServerDeployment, AutoDeployCoreManifestFileName));
            Stream stream = null;

            try
            {
                stream = helper.OpenReadOnlyStream(10000, true);
            }
            catch (Exception e)
            {
                // A missing manifest is an expected case and yields null; any other failure to
                // open the stream propagates to the caller.
                if (!helper.IsFileNotFoundException(e))
                {
                    throw;
                }

                return null;
            }

            // The stream is disposed once the AutoDeployManifest constructor returns.
            using (stream)
            {
                return new AutoDeployManifest(stream);
            }
        }

        private void RetrieveAssociatedFiles(IEnumerable<string> associatedFiles)
        {
            foreach (var associatedFile in associatedFiles)
            {
                TryRetrieveAssociatedFile(associatedFile);
            }
        }

        /// <summary>
        /// Tries each candidate name from FileNameBasedAssemblyRetriever.FileNamesToTry in turn,
        /// copying it from the server into the deployment directory and loading the first one that
        /// copies successfully.
        /// </summary>
        private Assembly TryRetrieveAssembly(string assemblyName)
        {
            foreach (var fileName in FileNameBasedAssemblyRetriever.FileNamesToTry(assemblyName))
            {
                var deployingFileText = String.Format(CultureInfo.CurrentCulture, DeploymentResources.AutoDeployingFile, fileName);
                RetrieverState.ShowDeploymentText(deployingFileText);

                var helper = StreamHelperFactory.Create(StreamHelperBase.BuildUri(ServerDeployment, fileName));
                
                var localFileName = Path.Combine(RetrieverState.DeploymentPath, fileName);
                try
                {
                    helper.CopyFile(localFileName);
                }
                catch (Exception e)
                {
                    if (helper.IsFileNotFoundException(e))
                    {
                        // Not found on the server moves on to the next candidate; any other error
                        // ends the whole search.
                        continue;
                    }

                    throw;
                }

                // Assembly.LoadFile loads from the exact local path that was just written.
                return Assembly.LoadFile(localFileName);
            }

            // No candidate name existed on the server.
            return null;
        }

        private Assembly TryRetrieveAssemblyAndAssociatedFiles(string assemblyIdentifier)
        {
            // The state selects the work: NotInDeployment returns null, Deployed loads from the
            // local directory, and any other value needs deployment under the retrieval bracket.
            var assemblyState = RetrieverState.Manifests.GetAssemblyState(CustomizationName, assemblyIdentifier);
            if (assemblyState == AutoDeployAssemblyState.NotInDeployment)
            {
                return null;
            }

            if (assemblyState == AutoDeployAssemblyState.Deployed)
            {
                return GetDeployedAssemblyOrThrowException(this.RetrieverState.DeploymentPath, assemblyIdentifier);
            }

            // other cases require some deployment, so we put up the wait dialog
            RetrieverState.BeginRetrieve();
            try
            {
                // we could have waited while someone else was deploying this assembly.  check again.
                assemblyState = RetrieverState.Manifests.GetAssemblyState(CustomizationName, assemblyIdentifier);
                if (assemblyState == AutoDeployAssemblyState.NotInDeployment)
                {
                    return null;
                }

                if (assemblyState == AutoDeployAssemblyState.Deployed)
                {
                    return GetDeployedAssemblyOrThrowException(this.RetrieverState.DeploymentPath, assemblyIdentifier);
                }

                // if we're running from one of the non-deployable files, get the path and create the appropriate assembly from there
                var assembly = MinimalInstallFiles.LoadAssembly(RetrieverState.DeploymentPath, assemblyIdentifier);
                // Minimal install files are loaded from their fixed location; for other names an
                // Unknown state means the server has not been tried yet.
                if (assembly == null)
                {
                    if (assemblyState == AutoDeployAssemblyState.Unknown)
                    {
                        assembly = TryRetrieveAssembly(assemblyIdentifier);
                        if (assembly == null)
                        {
                            // Recording NotInDeployment makes later requests for this identifier
                            // return null without contacting the server again.
                            RetrieverState.Manifests.SetAssemblyState(CustomizationName, assemblyIdentifier, AutoDeployAssemblyState.NotInDeployment);
                            return null;
                        }
                    }
                    else
                    {
                        // Any other state, for example Deployed combined with
                        // NeedsAssociatedFiles, means the assembly file is already local and only
                        // its associated items remain.
                        assembly = GetDeployedAssemblyOrThrowException(RetrieverState.DeploymentPath, assemblyIdentifier);
                    }
                }

                // The combined flag marks the assembly as present with associated items
                // outstanding; if retrieving them throws, this state stays and the next call comes
                // back through this path to finish them.
                RetrieverState.Manifests.SetAssemblyState(CustomizationName, assemblyIdentifier, AutoDeployAssemblyState.Deployed | AutoDeployAssemblyState.NeedsAssociatedFiles);

                TryRetrieveAssociatedAssemblies(assembly);
                TryRetrieveAssociatedFiles(assembly);

                // Reduced to plain Deployed only after the associated assemblies and files were
                // retrieved without an exception.
                RetrieverState.Manifests.SetAssemblyState(CustomizationName, assemblyIdentifier, AutoDeployAssemblyState.Deployed);

                return assembly;
            }
            finally
            {
                RetrieverState.EndRetrieve();
            }
        }

        private void TryRetrieveAssociatedFile(string fileName)
        {
            // Any recorded state, Deployed or NotInDeployment, skips the file, so each file name
            // is attempted once per customization unless an unexpected error left it unrecorded.
            if (RetrieverState.Manifests.GetFileState(CustomizationName, fileName) != AutoDeployFileState.None)
            {
                return;
            }

            var deployingFileText = String.Format(CultureInfo.CurrentCulture, DeploymentResources.AutoDeployingFile, fileName);
            RetrieverState.ShowDeploymentText(deployingFileText);

            var helper = StreamHelperFactory.Create(StreamHelperBase.BuildUri(ServerDeployment, fileName));
            
            var state = AutoDeployFileState.None;
            try
            {
                var localFileName = Path.Combine(RetrieverState.DeploymentPath, fileName);
                helper.CopyFile(localFileName);

                state = AutoDeployFileState.Deployed;
            }
            catch (Exception e)
            {
                if (helper.IsFileNotFoundException(e))
                {
                    // A file missing on the server is recorded as NotInDeployment rather than
                    // failing; other exceptions propagate and leave no state recorded.
                    state = AutoDeployFileState.NotInDeployment;
                }
                else
                {
                    throw;
                }
            }

            RetrieverState.Manifests.SetFileState(CustomizationName, fileName, state);
        }

        private void TryRetrieveAssociatedFiles(Assembly assembly)
        {
            // GetAssociatedFileNames supplies the names from the loaded assembly, and each goes
            // through the same per-file manifest check.
            RetrieveAssociatedFiles(GetAssociatedFileNames(assembly));
        }
    }
}
