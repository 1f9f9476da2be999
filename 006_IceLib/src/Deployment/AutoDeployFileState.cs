namespace Ice.Lib.Deployment
{
    /// <summary>
    /// State of an auto-deployed non-assembly file in the manifest. The zero value means the file
    /// is not listed; Deleted shares it, so setting Deleted removes the entry.
    /// </summary>
    public enum AutoDeployFileState
    {
        None = 0,
        Deleted = None,
        Deployed = 1,
        NotInDeployment = 2,
        New = 3,
        Updated = 4,
    }
}
