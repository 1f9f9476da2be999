/*
 * Exception whose constructors only forward to the matching base constructor and then mark the
 * classification Public, with no messages or extra state of its own.
 */
using System;

namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class ConfigurationException : ExceptionBase
    {
        public ConfigurationException()
        {
            Classification = ExceptionClassification.Public;
        }

        public ConfigurationException(string message)
            : base(message)
        {
            Classification = ExceptionClassification.Public;
        }

        public ConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
            Classification = ExceptionClassification.Public;
        }
    }
}
