namespace Ice.Hosting
{
    /// <summary>
    /// Specifies how the server is hosted.
    /// </summary>
    public enum HostingType
    {
        /// <summary>
        /// Explicit values; a server is either on premise or in one of two cloud modes.
        /// </summary>
        OnPremise = 0,
        PublicCloud = 1,
        SharedCloud = 2
    }

    /// <summary>
    /// Provides information about the server.
    /// </summary>
    public interface IServerInformation
    {
        /// <summary>
        /// Gets how the server is hosted.
        /// </summary>
        HostingType HostingType { get; }

        /// <summary>
        /// Gets a value indicating whether the server is a production server.
        /// </summary>
        bool IsProduction { get; }
    }
}
