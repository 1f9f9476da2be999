namespace Ice.Common
{
    using System;

    /// <summary>
    /// Version mismatch message
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class VersionMismatchMessage : BrironixTemplateMessage<VersionMismatchMessage, BrironixExceptionData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersionMismatchMessage"/> class.
        /// </summary>
        public VersionMismatchMessage()
            : this(String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionMismatchMessage"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public VersionMismatchMessage(String message)
            : this(message, null, null, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionMismatchMessage"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="clientVersion">The client version.</param>
        /// <param name="serverVersion">The server version.</param>
        /// <param name="deploymentFolder">The deployment folder.</param>
        /// <param name="autuUpdateClient">if set to <c>true</c> [autu update client].</param>
        public VersionMismatchMessage(String message, String clientVersion, String serverVersion, String deploymentFolder, Boolean autuUpdateClient)
        {
            // Each property below is kept as a string entry in this data object, so replacing Data
            // through SetData replaces all of them.
            this.Data = new BrironixExceptionData(message);
            // Null or empty values are not stored, so the getters return their "" default.
            if (!String.IsNullOrEmpty(clientVersion))
            {
                this.ClientVersion = clientVersion;
            }

            if (!String.IsNullOrEmpty(serverVersion))
            {
                this.ServerVersion = serverVersion;
            }

            if (!String.IsNullOrEmpty(deploymentFolder))
            {
                this.DeploymentFolder = deploymentFolder;
            }

            // Always stored, so the flag is present even when false.
            this.AutoUpdateClient = autuUpdateClient;
        }

        /// <summary>
        /// Gets the ClientVersion.
        /// </summary>
        /// <value>The client version.</value>
        public String ClientVersion
        {
            get { return this.Data.GetProperty("ClientVersion", ""); }
            set { this.Data.AddProperty("ClientVersion", value); }
        }

        /// <summary>
        /// Gets the ServerVersion.
        /// </summary>
        /// <value>The server version.</value>
        public String ServerVersion
        {
            get { return this.Data.GetProperty("ServerVersion", ""); }
            set { this.Data.AddProperty("ServerVersion", value); }
        }

        /// <summary>
        /// Gets the DeploymentFolder.
        /// </summary>
        /// <value>The deployment folder.</value>
        public String DeploymentFolder
        {
            get { return this.Data.GetProperty("DeploymentFolder", ""); }
            set { this.Data.AddProperty("DeploymentFolder", value); }
        }

        /// <summary>
        /// Gets a value whether the client should attempt an automatic update from the DeploymentFolder.
        /// </summary>
        public Boolean AutoUpdateClient
        {
            // A stored value that is not a boolean string makes Convert.ToBoolean throw; the
            // missing case defaults to "false".
            get { return Convert.ToBoolean(this.Data.GetProperty("AutoUpdateClient", "false")); }
            set { this.Data.AddProperty("AutoUpdateClient", value.ToString()); }
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">The data.</param>
        internal override void SetData(Object data)
        {
            // The exact-type check ignores subclasses and null, leaving the existing Data in
            // place.
            if (data != null && data.GetType() == typeof(BrironixExceptionData))
            {
                this.Data = (BrironixExceptionData)data;
            }
        }
    }
}
