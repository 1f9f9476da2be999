/*
 * Holds fixed lists of non-deployable file names, an executable, its config file and several
 * libraries, and resolves requests for those assemblies locally. LoadAssembly maps an identifier,
 * with or without its extension, either to a file in the deployment directory or to an assembly
 * already loaded in the process, and returns null for any other name. IsMinimalInstallFile and the
 * two enumeration methods read the same two arrays.
 */
using Ice.Lib.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ice.Lib.Deployment
{
    public static class MinimalInstallFiles
    {
        private const string AppSettingsHandlerFilename = "Ice.Lib.AppSettingsHandler";
        private const string AppSettingsHandlerDllFilename = "Ice.Lib.AppSettingsHandler.dll";
        private const string DeploymentFilename = "Ice.Lib.Deployment";
        private const string DeploymentDllFilename = "Ice.Lib.Deployment.dll";
        private const string BrironixFilename = "Brironix";
        private const string BrironixExeFilename = "Brironix.exe";
        private const string BrironixExeConfigFilename = "Brironix.exe.config";
        private const string ServiceModelFilename = "Brironix.ServiceModel";
        private const string ServiceModelDllFilename = "Brironix.ServiceModel.dll";

        /// <summary>
        /// Assembly file names including their extensions; IsMinimalInstallFile compares against
        /// these exact strings.
        /// </summary>
        private static readonly string[] nonDeployableAssemblyFileNames =
        {
            BrironixExeFilename,
            AppSettingsHandlerDllFilename,
            DeploymentDllFilename,
            ServiceModelDllFilename
        };

        /// <summary>
        /// Non-assembly files, here the executable's .config file.
        /// </summary>
        private static readonly string[] nonDeployableNonAssemblyFileNames =
        {
            BrironixExeConfigFilename
        };

        public static Assembly LoadAssembly(string deployDirectory, string assemblyIdentifier)
        {
            // Accepts either "Brironix" or "Brironix.exe"; names are matched case-insensitively.
            string baseFilename = GetBaseFileName(assemblyIdentifier);

            // The executable and the settings handler are loaded from files in deployDirectory
            // through Assembly.LoadFrom.
            if (baseFilename.Equals(BrironixFilename, StringComparison.OrdinalIgnoreCase))
            {
                return LoadAssemblyFromDeployment(deployDirectory, BrironixExeFilename);
            }

            if (baseFilename.Equals(AppSettingsHandlerFilename, StringComparison.OrdinalIgnoreCase))
            {
                return LoadAssemblyFromDeployment(deployDirectory, AppSettingsHandlerDllFilename);
            }

            if (baseFilename.Equals(DeploymentFilename, StringComparison.OrdinalIgnoreCase))
            {
                // The deployment library is already loaded, so the assembly containing
                // AutoDeployAssemblyRetriever is returned instead of reading a file.
                return typeof(AutoDeployAssemblyRetriever).Assembly;
            }

            if (baseFilename.Equals(ServiceModelFilename, StringComparison.OrdinalIgnoreCase))
            {
                // Likewise the service model name resolves to the assembly that contains
                // CompositeAssemblyRetriever.
                return typeof (CompositeAssemblyRetriever).Assembly;
            }
            
            // Null makes TryRetrieveAssemblyAndAssociatedFiles fall back to its manifest state and
            // server retrieval.
            return null;
        }

        public static IEnumerable<string> GetAssemblyFileNames()
        {
            // Returns the backing array itself, so every call yields the same instance.
            return nonDeployableAssemblyFileNames;
        }

        public static IEnumerable<string> GetNonAssemblyFileNames()
        {
            return nonDeployableNonAssemblyFileNames;
        }

        /// <summary>
        /// Takes file names with their extensions; "Brironix" without ".exe" does not match.
        /// </summary>
        public static bool IsMinimalInstallFile(string fileName)
        {
            return nonDeployableAssemblyFileNames.Any(name => String.Equals(name, fileName, StringComparison.OrdinalIgnoreCase)) ||
                   nonDeployableNonAssemblyFileNames.Any(name => String.Equals(name, fileName, StringComparison.OrdinalIgnoreCase));
        }

        private static Assembly LoadAssemblyFromDeployment(string deployDirectory, string fileName)
        {
            return Assembly.LoadFrom(System.IO.Path.Combine(deployDirectory, fileName));
        }

        private static string GetBaseFileName(string assemblyIdentifier)
        {
            // Identifiers contain dots, so the extension is stripped only when
            // HasAssemblyExtension is true; otherwise "Ice.Lib.Deployment" would lose
            // ".Deployment" and match nothing.
            if (!FileNameBasedAssemblyRetriever.HasAssemblyExtension(assemblyIdentifier))
            {
                return assemblyIdentifier;
            }

            return System.IO.Path.GetFileNameWithoutExtension(assemblyIdentifier);
        }
    }
}
