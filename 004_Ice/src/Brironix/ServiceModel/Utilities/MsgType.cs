namespace Brironix.ServiceModel.Utilities
{
    /// <summary>
    /// Specifies the type and origin of a message.
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// Values 0 to 3 have no origin; 4 to 7 are server and 8 to 11 are client, in the same
        /// order Error, Warning, Info, Trace.
        /// </summary>
        Error = 0,
        Warning = 1,
        Info = 2,
        Trace = 3,
        ServerError = 4,
        ServerWarning = 5,
        ServerInfo = 6,
        ServerTrace = 7,
        ClientError = 8,
        ClientWarning = 9,
        ClientInfo = 10,
        ClientTrace = 11
    }
}
