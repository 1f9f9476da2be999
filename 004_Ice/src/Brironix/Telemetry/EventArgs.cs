/*
 * Defines the payloads passed to the LormevexTelemetry events, one class per kind of telemetry,
 * all derived from TelemetryEventArgs. Every constructor funnels through Init, which stamps the
 * session id and a local timestamp and creates empty Metrics and Properties dictionaries, so
 * subclasses can add entries straight away. Session-bound args carry an id that LormevexTelemetry
 * looks up in its context cache. Startup, agent, key-change and application-level args pass a null
 * id instead. Request and exception args also go through blacklist checks in LormevexTelemetry
 * before subscribers see them.
 */
namespace Brironix.Telemetry
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Telemetry EventArgs Base Class
    /// </summary>
    public class TelemetryEventArgs
    {
        public TelemetryEventArgs(string sessionId)
        {
            Init(sessionId);
        }
        /// <summary>
        /// Guid.ToString() gives the hyphenated lowercase form, so a Guid id and its string form
        /// reach the same cache key in LormevexTelemetry.
        /// </summary>
        public TelemetryEventArgs(Guid sessionId)
        {
            Init(sessionId.ToString());
        }

        /// <summary>
        /// Both constructors call this, so Metrics and Properties are never null; derived
        /// constructors run after it and can add entries at once.
        /// </summary>
        private void Init(string sessionId)
        {
            this.SessionId = sessionId;
            // Taken when the args are built, not when the event is raised; the public setter lets
            // callers replace it.
            this.Timestamp = System.DateTimeOffset.Now;
            this.Metrics = new Dictionary<string, double>();
            this.Properties = new Dictionary<string, string>();
        }

        public string SessionId { get; private set; }

        public DateTimeOffset Timestamp { get; set; }

        public Dictionary<string, double> Metrics { get; protected set; }

        public Dictionary<string, string> Properties { get; protected set; }
    }

    public class FormOpenCloseTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// The text argument becomes Name; FormNamespace and FormName stay null until the caller
        /// sets them.
        /// </summary>
        public FormOpenCloseTelemetryEventArgs(string sessionId, string text) : base(sessionId)
        {
            Name = text;
        }

        public string Name { get; set; }

        public string FormNamespace { get; set; }

        public string FormName { get; set; }
    }

    public class TabNavigationTelemetryEventArgs : TelemetryEventArgs
    {
        public TabNavigationTelemetryEventArgs(string sessionId, string activeTabName, string formText) : base(sessionId)
        {
            ActivatedTabName = activeTabName;
            FormText = formText;
        }

        public string ActivatedTabName { get; set; }

        public string FormNamespace { get; set; }

        public string FormName { get; set; }

        public string FormText { get; set; }
    }

    public class ToolClickTelemetryEventArgs : TelemetryEventArgs
    {
        public ToolClickTelemetryEventArgs(string sessionId, string toolKey) : base(sessionId)
        {
            ClickedToolKey = toolKey;
        }

        public string ClickedToolKey { get; set; }

        public string ClickedToolText { get; set; }

        public string FormNamespace { get; set; }

        public string FormName { get; set; }

        public string FormText { get; set; }
    }

    public class EventTelemetryEventArgs : TelemetryEventArgs
    {
        public EventTelemetryEventArgs(string sessionId) : base(sessionId) { }
        public EventTelemetryEventArgs(Guid sessionId) : base(sessionId) { }

        public string EventName { get; set; }
    }

    public class PageLoadTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// Duration, the flags and the form and DLL fields stay at their defaults until set before
        /// OnFormLoaded.
        /// </summary>
        public PageLoadTelemetryEventArgs(string sessionId, string formText) : base(sessionId)
        {
            Name = formText;
        }

        public string Name { get; set; }
        public TimeSpan Duration { get; set; }
        public bool Customized { get; set; }
        public bool Productized { get; set; }
        public string FormNamespace { get; set; }
        public string FormName { get; set; }
        public string DllName { get; set; }
    }

    public class RequestEventTelemetryEventArgs : TelemetryEventArgs
    {
        public RequestEventTelemetryEventArgs(string sessionId) : base(sessionId) { }
        public RequestEventTelemetryEventArgs(Guid sessionId) : base(sessionId) { }
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// OnClientToServerRequest drops the event when RequestUrl.MethodName is in
        /// MethodsBlacklistForTelemetry; OnServerRequest raises it without that check.
        /// </summary>
        public ServerRequestUri RequestUrl { get; set; }

        public DateTimeOffset RequestTime { get; set; }

        /// <summary>
        /// Used internally to determine if a request succeeded/failed.
        /// Not meant for reporting to final consumers.
        /// </summary>
        public RequestTelmetryRequestResult RequestResult { get; set; }

        public bool ServerSourced { get; set; }

        /// <summary>
        /// Adds each duration in milliseconds under a fixed key, skipping any that equals
        /// TimeSpan.Zero; retries of -1 means not supplied, so 0 retries is still recorded. For
        /// example, a total of 1.5 seconds with retries 2 adds TotalTime 1500 and Retries 2.
        /// Metrics.Add throws ArgumentException on an existing key, so each metric can be added
        /// only once per instance.
        /// </summary>
        public void AddMetrics(TimeSpan total, TimeSpan bpm, TimeSpan bpmDataForm, TimeSpan channel, int retries = -1)
        {
            if (total != default)
            {
                Metrics.Add("TotalTime", total.TotalMilliseconds);
            }

            if (bpm != default)
            {
                Metrics.Add("BpmTime", bpm.TotalMilliseconds);
            }

            if (bpmDataForm != default)
            {
                Metrics.Add("BpmDataFormTime", bpmDataForm.TotalMilliseconds);
            }

            if (channel != default)
            {
                Metrics.Add("ChannelTime", channel.TotalMilliseconds);
            }

            if (retries != -1)
            {
                Metrics.Add("Retries", retries);
            }
        }
    }

    public struct ServerRequestUri
    {
        public string AppServerUrl { get; set; }
        public string ServiceName { get; set; }
        public string MethodName { get; set; }

        /// <summary>
        /// "Service.Method" format, used to identify a server-side method in-full.
        /// </summary>
        public override string ToString()
        {
            return this.ServiceName + "." + this.MethodName;
        }

        public Uri ToUri()
        {
            try
            {
                // Trailing slashes on AppServerUrl are trimmed so exactly one slash precedes
                // Service.Method; a string that does not form an absolute URI raises
                // UriFormatException, which is turned into a null result.
                return new Uri(Uri.EscapeUriString(AppServerUrl.TrimEnd('/') + "/" + ServiceName + "." + MethodName));
            }
            catch (UriFormatException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Event args for items that can change an LormevexTelemetryContext object
    /// </summary>
    public class SessionChangedTelemetryEventArgs : TelemetryEventArgs
    {
        public SessionChangedTelemetryEventArgs(string sessionId, LormevexTelemetryContext lormevexTelemetryContext) : base(sessionId)
        {
            this.LormevexTelemetryContext = lormevexTelemetryContext;
        }

        public LormevexTelemetryContext LormevexTelemetryContext { get; set; }

        /// <summary>
        /// OnSessionChangeCompleted updates the cache only when this is License and the context is
        /// non-null, copying its LicenseId into the session's cached context; other items just
        /// reach subscribers.
        /// </summary>
        public TelemetryContextChangedItem ItemChanged { get; set; }
    }

    public class SessionStartStopTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// With SessionStarted true, OnSessionStartStop marks an already cached context as
        /// registered; with false it removes the session's context from the cache after subscribers
        /// run.
        /// </summary>
        public SessionStartStopTelemetryEventArgs(string sessionId, LormevexTelemetryContext lormevexTelemetryContext, bool sessionStarted, bool serverSession) : base(sessionId)
        {
            this.LormevexTelemetryContext = lormevexTelemetryContext;
            this.SessionStarted = sessionStarted;
            this.ServerSession = serverSession;
        }

        /// <summary>
        /// Leaves the context null; OnSessionStartStop works from SessionId alone and does not read
        /// it.
        /// </summary>
        public SessionStartStopTelemetryEventArgs(string sessionId, bool sessionStarted, bool serverSession) : this(sessionId, null, sessionStarted, serverSession) { }


        public LormevexTelemetryContext LormevexTelemetryContext { get; }

        public bool SessionStarted { get; }

        public bool ServerSession { get; set; }
    }

    internal class CommunicationTypeUnexpectedTelemetryEventArgs : TelemetryEventArgs
    {
        public CommunicationTypeUnexpectedTelemetryEventArgs(string sessionId, LormevexTelemetryContext lormevexTelemetryContext, string communicationType) : base(sessionId)
        {
            this.LormevexTelemetryContext = lormevexTelemetryContext;
            // The base constructor has already run Init, so Properties is empty here and this Add
            // cannot hit a duplicate key.
            this.Properties.Add("CommunicationType", communicationType);
        }

        public LormevexTelemetryContext LormevexTelemetryContext { get; }
    }

    public class ServerExceptionTelemetryEventArgs : TelemetryEventArgs
    {
        public ServerExceptionTelemetryEventArgs(string sessionId) : base(sessionId) { }
        /// <summary>
        /// Only TraceMessage is filled from the exception; Exception stays null unless assigned,
        /// and OnServerException takes the type name for its blacklist check from Exception.
        /// </summary>
        public ServerExceptionTelemetryEventArgs(string sessionId, Exception exception) : base(sessionId)
        {
            TraceMessage = exception.ToString();
        }

        public TraceEventType LogLevel { get; set; }
        public string TraceMessage { get; set; }
        public Exception Exception { get; set; } = null;

        public string Category { get; set; }
    }

    /// <summary>
    /// Startup telemetry that is not associated with a session.
    /// </summary>
    public class StartupLicenseIDUsedTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// The null session id marks this as sessionless startup data; ApplicationVersion is stored
        /// as ProductVersion, and the properties after LotId are left for the caller.
        /// </summary>
        public StartupLicenseIDUsedTelemetryEventArgs(string InstallationId, string Company, string CompanyName,string ApplicationVersion, Dictionary<string, string> ModuleAccessList, string LotId) : base(null)
        {
            this.ModuleAccessList = ModuleAccessList;
            this.Company = Company;
            this.InstallationId = InstallationId;
            this.CompanyName = CompanyName;
            this.ProductVersion = ApplicationVersion;
            this.LotId = LotId;
        }

        public Dictionary<string, string> ModuleAccessList { get; set; }

        public string Company { get; set; }
        public string InstallationId { get; set; }
        public string CompanyName { get; set; }

        public string ProductVersion { get; set; }

        public string TenantId { get; set; }

        public string OptOutReason { get; set; }

        public string LotId { get; set; }

        public string ESENotificationSourceID { get; set; }

        public string ESEURL { get; set; }

        public string dbServer { get; set; }

        public string dbName { get; set; }
        public string instanceName { get; set; }
    }

    public class SysAgentStartupTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// The dictionary is kept by reference, so SysAgentStartup subscribers that change
        /// ErpTelemetry also change the caller's dictionary.
        /// </summary>
        public SysAgentStartupTelemetryEventArgs(Dictionary<string, string> ErpTelemetry) : base(null)
        {
            this.ErpTelemetry = ErpTelemetry;
        }
        public Dictionary<string, string> ErpTelemetry { get; set; }
    }

    public class ClientTypeTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// OnClientTypeKnown ignores a blank ClientType and raises ClientTypeKnown only the first
        /// time a cached, registered session gets one, so later values do not replace it.
        /// </summary>
        public ClientTypeTelemetryEventArgs(string sessionId, string clientType) : base(sessionId)
        {
            ClientType = clientType;
        }

        public String ClientType { get; set; }

    }

    public class TelemetryKeyChangeEventArgs : TelemetryEventArgs
    {
        public TelemetryKeyChangeEventArgs(string key) : base(null)
        {
            NewKey = key;
        }

        public string NewKey { get; set; }
    }

    public class ApplicationLevelEventTelemetryEventArgs : TelemetryEventArgs
    {
        /// <summary>
        /// EventName has no setter and is fixed here; ProductVersion is optional.
        /// </summary>
        public ApplicationLevelEventTelemetryEventArgs(ApplicationLevelEventTelemetryName eventName) : base(null)
        {
            EventName = eventName;
        }
        public ApplicationLevelEventTelemetryName EventName { get; }

        public string ProductVersion { get; set; }
    }


}
