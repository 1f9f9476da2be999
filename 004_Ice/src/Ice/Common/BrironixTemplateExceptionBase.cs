namespace Ice.Common
{
    using System;
    using System.Security.Permissions;
    using System.ServiceModel;

    /// <summary>
    /// Abstract base class for either the exception handling or non-exception handling forms of BrironixException
    /// </summary>
    /// <remarks>
    /// The abstract methods defined here are used by internal Brironix infrastructure and are serialized over the wire.
    /// Do not remove or rename these methods as it will break the wire contract for all existing client code. New versions
    /// of methods (eg overloads) may be added in the future however, the new methods will only be called by new client code compiled
    /// against new service references so renaming or removing existing contracts is not allowed.
    /// </remarks>
    [Serializable]
	public abstract class BrironixTemplateExceptionBase : ApplicationException
    {
        /// <summary>
        /// Gets or sets the Correlation ID of the error
        /// </summary>
        /// <remarks>
        /// The correlation ID of an error is a unique identifier (GUID) that identifies this error
        /// uniquely in the logs so that it can be correlated with the code that raised the exception
        /// on the server.
        /// The correlation ID can be used to track the complete chain of errors on the client and server
        /// when trying to understand complex chains of exceptions that occur during the execution of a transaction
        /// </remarks>
        public virtual Guid CorrelationId { get; set; }

        /// <summary>
        /// Gets or sets the error classification
        /// </summary>
        public ExceptionClassification Classification { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrironixTemplateExceptionBase"/> class.
        /// </summary>
        public BrironixTemplateExceptionBase()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrironixTemplateExceptionBase"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public BrironixTemplateExceptionBase(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrironixTemplateExceptionBase"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">An innerException that is being wrapped</param>
        public BrironixTemplateExceptionBase(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Creates and returns a string representation of the current exception. </summary>
        /// <returns>A string representation of the current exception. </returns>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" PathDiscovery="*AllFiles*" />
        /// </PermissionSet>
        public abstract string GetFullText();

        /// <summary>
        /// Dervied classes must implement this to copy the relevant contents of the <see cref="BrironixFaultDetail"/> into this instance
        /// </summary>
        /// <param name="faultDetail">The object to copy from</param>
        /// <remarks>
        /// This method is declared as internal so that it does not form part of the wire contract itself. However
        /// BrironixFaultDetail (which does form part of the wire contract) declares this method as virtual and
        /// has it overriden by the derived classes in this assembly which use BrironixFaultDetail as either their
        /// base class (in the non-exception handling model) or as an internal object (in the exception handling model)
        /// </remarks>
        internal abstract void StartCopyFromData(BrironixFaultDetail faultDetail);

        /// <summary>
        /// Gets the error message ready to be displayed on the UI or to be sent by email etc with
        /// both the custom exception message and inner-exception messages.
        /// </summary>
        /// <returns>The fully qualified error message (including inner exception text)</returns>
        public abstract string GetMessageText();

        /// <summary>
        /// Dervied classes must implement this to copy the relevant contents of the <see cref="BrironixFaultDetail"/> from this instance
        /// </summary>
        /// <param name="ex">The exception to copy from - or null on exception free model</param>
        /// <param name="faultDetail">The object to copy to</param>
        /// <param name="includeStackTrace"><see langword="True"/> to include the stack trace in the
        /// exception detail</param>
        /// <remarks>
        /// This method is declared as internal so that it does not form part of the wire contract itself. However
        /// BrironixFaultDetail (which does form part of the wire contract) declares this method as virtual and
        /// has it overriden by the derived classes in this assembly which use BrironixFaultDetail as either their
        /// base class (in the non-exception handling model) or as an internal object (in the exception handling model)
        /// </remarks>
        internal abstract void StartCopyToData(Exception ex, ref BrironixFaultDetail faultDetail, bool includeStackTrace);
    }
}
