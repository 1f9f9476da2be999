using System;

namespace Brironix.Telemetry
{
    /// <summary>
    /// Telemetry specific exception for telemetry problem when trigger errors out
    /// </summary>
    [Serializable]
    public class LormevexTelemetryTriggerException : LormevexTelemetryException
    {
        /// <summary> Telemetry Trigger exception </summary>
        /// <param name="location">Telemetry location</param>
        /// <param name="ex">Trigger exception</param>
        public LormevexTelemetryTriggerException(TelemetryLocation location, Exception ex)
            : base(GetExceptionMessageForConstructor(location), ex)
        {
        }

        /// <summary>
        /// Static because it is called from the constructor initializer, which runs before the base
        /// constructor, where instance members cannot be used.
        /// </summary>
        private static string GetExceptionMessageForConstructor(TelemetryLocation location)
        {
            // The location is inserted through its string form, so changing how TelemetryLocation
            // renders as text changes this message.
            return String.Format("Telemetry from {0} failed. See inner exception for details.", location);
        }

        /// <summary> Telemetry Trigger exception </summary>
        /// <param name="info">Serializable info</param>
        /// <param name="context">Serializable context</param>
        protected LormevexTelemetryTriggerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
