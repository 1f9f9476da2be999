namespace Brironix.Telemetry
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    /// <summary>
    /// Used in LormevexTelemetry
    /// </summary>
    /// <remarks>
    /// Each cached LormevexTelmetryContext will have a 120-minute sliding expiration.
    /// Calling C# GC.Collect() could trigger evictions as well. I expect that it is possible that on some clients, licenseId/companyId/session values could be lost in cache in telemetry.
    /// If that happens, the desired behavior is to continue sending telemetry as if the session was registered, so that we continue to be informed about this customer's session data and can request they try again to reproduce the issue without GC collection triggering potential full GC cycle immediately.
    /// </remarks>
    public class LormevexTelemetryContext
    {

        /// <summary>
        /// Creates a context for the given session.
        /// </summary>
        public LormevexTelemetryContext(string sessionId)
        {
            this.SessionId = sessionId;
            this.Properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// When true, indicates that telemetry has been started for this session by calling
        /// OnSessionStartStop with SessionStarted = true
        /// This can be called from client or server
        /// </summary>
        public bool Registered { get; internal set; }

        /// <summary>
        /// The SessionId (as a string) this session is associated with.
        /// </summary>
        public string SessionId { get; }

        /// <summary>
        /// Company currently selected
        /// </summary>
        public string CompanyID { get; set; }

        /// <summary>
        /// Selected license Id
        /// </summary>
        public string LicenseId { get; set; }

        /// <summary>
        /// Client Type name (WCF Style/RESTful Style)
        /// </summary>
        public string ClientType { get; set; }

        /// <summary>
        /// Application version
        /// </summary>
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Client Operating System
        /// </summary>
        public string ClientOS { get; set; }

        /// <summary>
        /// User Id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// License type
        /// </summary>
        public string LicenseType { get; set; }

        /// <summary>
        /// Session type name
        /// </summary>
        public string SessionType { get; set; }

        /// <summary>
        /// True only if this is a server session
        /// </summary>
        public bool ServerSession { get; set; } = false;

        public string ClientIpAddress { get; set; }

        /// <summary>
        /// Set from the property bag here and later overwritten by Enabled whenever the company,
        /// custom or overridden key is non-blank.
        /// </summary>
        public string TelemetryKey { get; internal set; } = null;

        public string TenantID { get; set; }

        /// <summary>
        /// Starts empty for every context; BuildTelemetryContext does not copy extra keys into it,
        /// so callers fill it themselves.
        /// </summary>
        public Dictionary<string, string> Properties { get; protected set; }

        /// <summary>
        /// Carried over by RegisterSessionForTelemetry when a context for the same session is
        /// replaced, so a re-registration does not look like a fresh start.
        /// </summary>
        internal bool SessionStartTelemetrySent { get; set; } = false;

        /// <summary>
        /// Generates an LormevexTelemetryContext Instance based on the provided session properties
        /// </summary>
        /// <param name="serverSession">True if the context is for a server session</param>
        /// <param name="Properties">Session properties containing a "SessionId" key</param>
        /// <returns>An instance of the LormevexTelemetryContext, or null if no "SessionId" key is present</returns>
        public static LormevexTelemetryContext BuildTelemetryContext(bool serverSession, Dictionary<string, string> Properties)
        {
            // Without a "SessionId" key no context can be cached, so null is returned rather than
            // a context with a null id; a null dictionary is treated the same way.
            if (Properties != null && Properties.ContainsKey("SessionId"))
            {
                // Keys are matched case-sensitively by the default dictionary comparer, so
                // "sessionid" is not found.
                LormevexTelemetryContext c = new LormevexTelemetryContext(Properties["SessionId"]);
                c.ServerSession = serverSession;

                // Each key is optional; an absent key leaves the property null instead of
                // throwing.
                if (Properties.ContainsKey("LicenseId"))
                {
                    c.LicenseId = Properties["LicenseId"];
                }
                if (Properties.ContainsKey("ClientType"))
                {
                    c.ClientType = Properties["ClientType"];
                }
                if (Properties.ContainsKey("ApplicationVersion"))
                {
                    c.ApplicationVersion = Properties["ApplicationVersion"];
                }
                if (Properties.ContainsKey("ClientOS"))
                {
                    c.ClientOS = Properties["ClientOS"];
                }
                if (Properties.ContainsKey("UserId"))
                {
                    c.UserId = Properties["UserId"];
                }
                if (Properties.ContainsKey("LicenseType"))
                {
                    c.LicenseType = Properties["LicenseType"];
                }
                if (Properties.ContainsKey("SessionType"))
                {
                    c.SessionType = Properties["SessionType"];
                }
                if (Properties.ContainsKey("ClientIpAddress"))
                {
                    c.ClientIpAddress = Properties["ClientIpAddress"];
                }
                if (Properties.ContainsKey("TelemetryKey"))
                {
                    // CompanyID, TenantID and Registered are never taken from the bag; CompanyID
                    // must be set separately or Enabled returns false for this session.
                    c.TelemetryKey = Properties["TelemetryKey"];
                }

                return c;

            }
            return null;
        }

    }
}
