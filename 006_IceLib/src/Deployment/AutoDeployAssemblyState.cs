using System;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// State of an auto-deployed assembly in the manifest; a flag set, where the zero value
    /// (not listed in the manifest) is the default.
    /// </summary>
    [Flags]
    public enum AutoDeployAssemblyState
    {
        None = 0,
        Unknown = None,
        Deployed = 1,
        NeedsAssociatedFiles = 2,
        NotInDeployment = 4,
        /// <summary>
        /// Copied by AutoUpdate as a minimal install file; its associated files are fetched on first use.
        /// </summary>
        Present = Deployed | NeedsAssociatedFiles,
        /// <summary>
        /// Copied again by AutoUpdate; its associated files are fetched again on first use.
        /// </summary>
        Updated = Deployed | NeedsAssociatedFiles,
    }
}
