namespace Brironix.Telemetry
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// Telemetry state of one company as the server reported it.
    /// </summary>
    public class TelemetryStatus
    {
        /// <summary>
        /// True when the company has telemetry turned on.
        /// </summary>
        public bool HasTelemetry { get; set; }

        /// <summary>
        /// The company's telemetry key; blank when it has none of its own.
        /// </summary>
        public string TelemetryKey { get; set; }
    }

    /// <summary>
    /// Telemetry settings shared by every session of the process: the status per company (filled
    /// from the telemetry headers the server returns) and the keys that stand in when a company has
    /// no key of its own.
    /// </summary>
    public static class TelemetryShared
    {
        private static readonly ConcurrentDictionary<string, TelemetryStatus> statusByCompany = new ConcurrentDictionary<string, TelemetryStatus>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Key used when the company has none; set by the installation.
        /// </summary>
        public static string CustomTelemetryKey { get; set; }

        /// <summary>
        /// Key used when neither the company nor the installation has one.
        /// </summary>
        public static string OverriddenTelemetryKey { get; set; }

        /// <summary>
        /// A company the server never reported has telemetry off and no key.
        /// </summary>
        public static TelemetryStatus GetTelemetryStatus(string companyID)
        {
            TelemetryStatus status;
            if (companyID != null && statusByCompany.TryGetValue(companyID, out status))
            {
                return status;
            }

            return new TelemetryStatus { HasTelemetry = false, TelemetryKey = null };
        }

        internal static void SetTelemetryStatus(string companyID, TelemetryStatus status)
        {
            if (string.IsNullOrWhiteSpace(companyID) || status == null)
            {
                return;
            }

            statusByCompany[companyID] = status;
        }
    }
}
