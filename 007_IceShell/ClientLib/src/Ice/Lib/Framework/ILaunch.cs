namespace Ice.Lib.Framework
{
    /// <summary>
    /// What a caller that launches client code hands on: the session it runs in.
    /// The session is passed as object; callers cast it to Ice.Core.Session.
    /// </summary>
    public partial interface ILaunch
    {
        object Session { get; }

        /// <summary>
        /// The name that identifies the launcher (its assembly's name).
        /// </summary>
        string WhoAmI { get; }
    }
}
