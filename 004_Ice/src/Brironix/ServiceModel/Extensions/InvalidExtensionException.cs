/*
 * Exception type for invalid extensions, offering the standard constructors plus the protected
 * serialization constructor so instances can be serialized and restored.
 */
namespace Brironix.ServiceModel.Extensions
{
	using System;
    using System.Security;
    using System.Runtime.Serialization;

    [Serializable]
    public class InvalidExtensionException : Exception
    {
        public InvalidExtensionException() : base()
        {
        }
        public InvalidExtensionException(string message) : base(message)
        {
        }
        [SecuritySafeCritical]
        protected InvalidExtensionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
