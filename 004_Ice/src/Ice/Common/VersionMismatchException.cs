namespace Ice.Common
{
    using System;
    using Brironix.ServiceModel.Resources;

    /// <summary>
    /// Exception used to inform the user of a version mismatch.
    /// </summary>
    [global::System.Serializable]
    [ExceptionExcludeTrace]
    public class VersionMismatchException : BrironixTemplateException<VersionMismatchMessage, ServerExceptionType, BrironixExceptionData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersionMismatchException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="clientVersion">The client version.</param>
        /// <param name="serverVersion">The server version.</param>
        /// <param name="deploymentFolder">The deployment folder.</param>
        /// <param name="autoUpdateClient">The auto update client.</param>
        public VersionMismatchException(String message, String clientVersion, String serverVersion, String deploymentFolder, Boolean autoUpdateClient)
            : base(message)
        {
            // The message list holds exactly one entry carrying the version details, so
            // DeploymentFolder can read it back.
            VersionMismatchMessage mismatchMessage = new VersionMismatchMessage(message, clientVersion, serverVersion, deploymentFolder, autoUpdateClient);
            Init(mismatchMessage);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionMismatchException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public VersionMismatchException(String message)
            : base(message)
        {
            // Empty strings are passed, and the message constructor skips empty values, so those
            // properties read back as "".
            VersionMismatchMessage mismatchMessage = new VersionMismatchMessage(message, String.Empty, String.Empty, String.Empty, false);
            Init(mismatchMessage);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionMismatchException"/> class.
        /// </summary>
        /// <param name="mismatchMessage">The mismatch message.</param>
        internal VersionMismatchException(VersionMismatchMessage mismatchMessage)
            : base(mismatchMessage.Message)
        {
            // Used when a message already exists; its text becomes the exception message.
            Init(mismatchMessage);
        }

        private void Init(VersionMismatchMessage mismatchMessage)
        {
            // Set in one place so all constructors agree on classification, type and the single
            // message entry.
            this.Classification = ExceptionClassification.Public;
            this.ExceptionType = ServerExceptionType.VersionMismatch;
            //should be the only message this type contains
            this.ExceptionMessageList.Add(mismatchMessage);
        }

        /// <summary>
        /// Gets the exception title
        /// </summary>
        public override String Title
        {
            get
            {
                return Brironix.ServiceModel.Resources.Strings.VersionMismatchException;
            }
        }

        /// <summary>
        /// Gets the DeploymentFolder.
        /// </summary>
        /// <value>
        /// The deployment folder.
        /// </value>
        public String DeploymentFolder
        {
            get
            {
                // Anything other than exactly one non-null message is treated as having no
                // deployment folder, and null is returned.
                if (ExceptionMessageList == null || ExceptionMessageList.Count != 1 || ExceptionMessageList[0] == null)
                {
                    return null;
                }

                return ExceptionMessageList[0].DeploymentFolder;
            }
        }
    }
}
