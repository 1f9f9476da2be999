using System;

namespace Brironix.Telemetry
{
    /// <summary>
    /// Telemetry specific exception for telemetry problem
    /// </summary>
    [Serializable]
    public class LormevexTelemetryException : ApplicationException
    {
        /// <summary>
        /// The LormevexTelemetryException that is thrown whenever telemetry fails
        /// </summary>
        /// <param name="message">The custom message</param>
        /// <param name="ex">The actual exception that occurred that triggered the problem.</param>
        public LormevexTelemetryException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// The LormevexTelemetryException that is thrown whenever telemetry fails
        /// </summary>
        /// <param name="info">Serializable Info</param>
        /// <param name="context">Serializable context</param>
        protected LormevexTelemetryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
