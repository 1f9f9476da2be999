namespace Ice.Common
{
    using System;
    using Brironix.ServiceModel.Resources;

    /// <summary>
    /// Custom exception to indicate the session has been rudely terminated and there
    /// are no informative exceptions to relay.
    /// </summary>
    [Serializable]
    public class InvalidSessionException: BrironixServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSessionException"/> class.
        /// </summary>
        public InvalidSessionException()
            : this(Strings.SessionTimedOut)
        {
            // The parameterless constructor already chains to the message overload, which sets
            // Public; this repeat has the same effect.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSessionException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InvalidSessionException(String message)
            : base(message)
        {
            // Public classification means the message may be shown to the client, unlike
            // restricted errors.
            this.Classification = ExceptionClassification.Public;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidSessionException"/> class.
        /// </summary>
        /// <param name="sessionID">The session ID.</param>
        public InvalidSessionException(Guid sessionID)
            : base(Strings.SessionTimedOutWithID(sessionID))
        {
            // The session ID is written into the message text through the resource string.
            this.Classification = ExceptionClassification.Public;
        }
    }
}
