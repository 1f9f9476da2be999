namespace Brironix.Telemetry
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.ComponentModel;
    using System.Collections.Concurrent;
    using System.Collections.Specialized;
    using System.Runtime.Caching;

    /// <summary>
    /// Provides access to telemetry APIs
    /// </summary>
    public class LormevexTelemetry
    {
        /// <summary>
        /// Shared by every cached context, giving each the same 120-minute sliding expiration set
        /// in the constructor.
        /// </summary>
        internal CacheItemPolicy TelemetryContextCachePolicy { get; set; }
        internal MemoryCache TelemetryContextBySession { get; set; }

        private static LormevexTelemetry _instance;
        public static LormevexTelemetry Instance
        {
            get
            {
                // Lazy creation without a lock; two threads arriving first together can each build
                // an instance and fill different blacklists.
                if (_instance == null)
                {
                    _instance = new LormevexTelemetry();
                    // Request telemetry for these method names is dropped by
                    // OnClientToServerRequest.
                    _instance.MethodsBlacklistForTelemetry.Add("GetRowsKeepIdleTime");
                    _instance.MethodsBlacklistForTelemetry.Add("InMobileConnect");
                    _instance.MethodsBlacklistForTelemetry.Add("GetBallonRowsKeepIdleTime");
                    _instance.MethodsBlacklistForTelemetry.Add("GetRowsKeepIdleTimeWithBallonInfo");
                    _instance.MethodsBlacklistForTelemetry.Add("GetAccessToken");

                    // ignore version mismatch exceptions
                    _instance.ExceptionsBlacklistForTelemetry.Add("Ice.Common.VersionMismatchException");                    
                }
                return _instance;
            }
        }

        /// <summary>
        /// The textual form of Guid.Empty; registering or unregistering this session id is ignored.
        /// </summary>
        private readonly string BlankGuidString;

        private LormevexTelemetry()
        {
            Guid guid = Guid.Empty;
            BlankGuidString = guid.ToString();

            // Caps the cache at 50 MB; above that MemoryCache may evict contexts before the
            // sliding expiration ends, and those sessions then report as not entered.
            NameValueCollection config = new NameValueCollection
            {
                { "CacheMemoryLimitMegabytes", "50" }
            };
            TelemetryContextBySession = new MemoryCache("TelemetryContextCache", config);
            TelemetryContextCachePolicy = new CacheItemPolicy();
            // Sliding: each read through the cache resets the two-hour idle window.
            TelemetryContextCachePolicy.SlidingExpiration = TimeSpan.FromMinutes(120);

            MethodsBlacklistForTelemetry = new ConcurrentBag<string>();
            ExceptionsBlacklistForTelemetry = new ConcurrentBag<string>();
        }

        /// <summary>
        /// Method names for which request telemetry is not sent.
        /// </summary>
        public ConcurrentBag<string> MethodsBlacklistForTelemetry { get; internal set; }

        /// <summary>
        /// Full exception type names for which exception telemetry is not sent.
        /// </summary>
        public ConcurrentBag<string> ExceptionsBlacklistForTelemetry { get; internal set; }

        /// <summary>
        /// Subscribers to this event will receive FormOpened notifications with data for the form that was opened.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event FormOpenCloseTelemetryEventHandler FormOpened;

        /// <summary>
        /// Subscribers to this event will receive FormClosed notifications with data for the form that was closed.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event FormOpenCloseTelemetryEventHandler FormClosed;

        /// <summary>
        /// Subscribers to this event will receive FormLoaded notifications with data for the form that was loaded.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event FormLoadTelemetryEventHandler FormLoaded;

        /// <summary>
        /// Subscribers to this event will receive TabActivated notifications with data for the tab that was activated.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event TabNavigationTelemetryEventHandler TabActivated;

        /// <summary>
        /// Subscribers to this event will receive ToolClicked notifications with data for the tool that was clicked.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event ToolClickTelemetryEventHandler ToolClicked;

        /// <summary>
        /// Subscribers to this event will receive ClientToServerRequest notifications with data for the server request that was made, and an indication of if the request result (complete/not complete).
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event ServerRequestTelemetryEventHandler ClientToServerRequest;

        /// <summary>
        /// Subscribers to this event will receive ExceptionThrown notifications with data for the server exception that was thrown.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event ServerExceptionTelemetryEventHandler ServerException;

        /// <summary>
        /// Subscribers to this event will receive SessionChanged notifications with data for the session that has changed.
        /// </summary>
        /// <remarks>
        /// If the changed session is not active, or is evicted due to cache sliding expiration, subscribers can expect null LormevexTelemetryContext values subsequently.
        /// </remarks>
        /// <remarks>
        /// Changes to LicenseId value are applied to the cached context for existing sessions.
        /// </remarks>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event SessionChangedTelemetryEventHandler SessionChangeComplete;

        /// <summary>
        /// Subscribers to this event will receive notifications when a session starts or stops.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event SessionStartStopTelemetryEventHandler SessionStartStop;

        /// <summary>
        /// Subscribers to this event will receive notifications when the client type for a session has been found.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event ClientTypeKnownTelemetryEventHandler ClientTypeKnown;

        /// <summary>
        /// Server and Client can call this to trigger unexpected communication traffic telemetry.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        internal event CommunicationTypeUnexpectedTelemetryEventHandler CommunicationTypeUnexpected;

        /// <summary>
        /// Local to the server process on the server or Client-side for any startup telemetry that may be of interest.  This is not per-session.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry Event Args</param>
        public event StartupLicenseIDUsedTelemetryEventHandler StartupLicenseIDUsed;

        public event ApplicationLevelEventTelemetryEventHandler ApplicationLevelEvent;

        /// <summary>
        /// Raised at system agent startup; subscribers can modify the ErpTelemetry properties of the event args.
        /// </summary>
        public event SysAgentStartupTelemetryEventHandler SysAgentStartup;
       
        /// <summary>
        /// Use this method to signal that a form has finished loading, and to surface the load time duration to telemetry.
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnFormLoaded(TelemetryLocation sender, PageLoadTelemetryEventArgs eventArgs)
        {
            FormLoadTelemetryEventHandler handler = Volatile.Read(ref FormLoaded);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Fired when a Server receives a request that is for a BL, and this telemtry is sendable.
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnClientToServerRequest(TelemetryLocation sender, RequestEventTelemetryEventArgs eventArgs)
        {
            // Only the method name is compared, so the same method name on any service is skipped.
            // Matching is exact and case-sensitive.
            if (Instance.MethodsBlacklistForTelemetry.Contains(eventArgs.RequestUrl.MethodName))
            {
                return;
            }

            ServerRequestTelemetryEventHandler handler = Volatile.Read(ref ClientToServerRequest);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Sends server request telemetry notifications without checking the method blacklist.
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnServerRequest(TelemetryLocation sender, RequestEventTelemetryEventArgs eventArgs)
        {
            // Raises the same event as OnClientToServerRequest, but the blacklist is not applied.
            ServerRequestTelemetryEventHandler handler = Volatile.Read(ref ClientToServerRequest);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send form-opened telemetry notifications.
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnFormOpened(TelemetryLocation sender, FormOpenCloseTelemetryEventArgs eventArgs)
        {
            FormOpenCloseTelemetryEventHandler handler = Volatile.Read(ref FormOpened);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send form-closed telemetry notifications.
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnFormClosed(TelemetryLocation sender, FormOpenCloseTelemetryEventArgs eventArgs)
        {
            FormOpenCloseTelemetryEventHandler handler = Volatile.Read(ref FormClosed);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send Menu tab navigation telemetry notifications
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnTabActivated(TelemetryLocation sender, TabNavigationTelemetryEventArgs eventArgs)
        {
            TabNavigationTelemetryEventHandler handler = Volatile.Read(ref TabActivated);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send toolbar tool click telemetry notifications
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnToolClicked(TelemetryLocation sender, ToolClickTelemetryEventArgs eventArgs)
        {
            ToolClickTelemetryEventHandler handler = Volatile.Read(ref ToolClicked);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send Session Changed telemetry notifications. This method willupdate the LormevexTelemetryContext cache for the session transparently.
        /// </summary>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnSessionChangeCompleted(TelemetryLocation sender, SessionChangedTelemetryEventArgs eventArgs)
        {
            switch (eventArgs.ItemChanged)
            {
                case TelemetryContextChangedItem.License:
                    // Only a License change updates the cache; all other items are passed straight
                    // on to subscribers.
                    if (eventArgs.LormevexTelemetryContext != null)
                    {
                        // Returns null unless the session is both cached and registered, so a
                        // license change for an unregistered session is not stored.
                        LormevexTelemetryContext c = this.GetTelemetryContext(eventArgs.SessionId);
                        if (c != null)
                        {
                            if (c.LicenseId != eventArgs.LormevexTelemetryContext.LicenseId)
                            {
                                c.LicenseId = eventArgs.LormevexTelemetryContext.LicenseId;
                            }
                        }
                    }
                    break;
            }

            SessionChangedTelemetryEventHandler handler = Volatile.Read(ref SessionChangeComplete);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        internal void OnClientTypeKnown(TelemetryLocation sender, ClientTypeTelemetryEventArgs eventArgs)
        {
            if (!string.IsNullOrWhiteSpace(eventArgs.ClientType))
            {
                LormevexTelemetryContext c = this.GetTelemetryContext(eventArgs.SessionId);
                // The client type is recorded and announced once per session; a later different
                // value is ignored while one is stored.
                if (c != null && string.IsNullOrWhiteSpace(c.ClientType))
                {
                    // Only a cached, registered session records and announces its client type.
                    c.ClientType = eventArgs.ClientType;
                    ClientTypeKnownTelemetryEventHandler handler = Volatile.Read(ref ClientTypeKnown);
                    if (handler != null)
                    {
                        handler(sender, eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send Session Start Stop (login and logout respectively) telemetry notifications. This method will also update the LormevexTelemetryContext cache transparently if the session is started, i.e. a login.
        /// </summary>
        /// <remarks>
        /// Sending a logout event (which have a SessionStarted event arg of false) will cause the LormevexTelemtryContext to be removed from the cache
        /// </remarks>
        /// <param name="sender">Caller identity</param>
        /// <param name="eventArgs">Relevant Event Arguments (i.e. duration, form name, session)</param>
        public void OnSessionStartStop(TelemetryLocation sender, SessionStartStopTelemetryEventArgs eventArgs)
        {
            if (eventArgs.SessionStarted)
            {
                // Registered is set before subscribers run, so handlers see the session as
                // registered; it only applies if the context was already cached.
                this.SetRegisteredForSession(eventArgs.SessionId);
            }

            SessionStartStopTelemetryEventHandler handler = Volatile.Read(ref SessionStartStop);
            if (handler != null)
            {
                handler(sender, eventArgs);

                // The flag is set only when a subscriber exists; with no handler the start is not
                // marked as sent.
                LormevexTelemetryContext c = this.GetTelemetryContext(eventArgs.SessionId);
                if (c != null)
                {
                    c.SessionStartTelemetrySent = true;
                }
            }

            if (eventArgs.SessionStarted == false)
            {
                // Removal comes after the handlers, so subscribers can still read the context on
                // logout.
                this.UnregisterSessionFromTelemetry(eventArgs.SessionId);
            }
        }

        internal void OnCommunicationTypeUnexpected(TelemetryLocation sender, CommunicationTypeUnexpectedTelemetryEventArgs eventArgs)
        {
            CommunicationTypeUnexpectedTelemetryEventHandler handler = Volatile.Read(ref CommunicationTypeUnexpected);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }

        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send server exception telemetry notifications.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Telemetry session id and exception instance.</param>
        public void OnServerException(TelemetryLocation sender, ServerExceptionTelemetryEventArgs eventArgs)
        {

            // Uses the Exception property, not TraceMessage; when Exception is null the lookup is
            // for null and the event goes through.
            if (Instance.ExceptionsBlacklistForTelemetry.Contains(eventArgs.Exception?.GetType().FullName))
            {
                return;
            }

            ServerExceptionTelemetryEventHandler handler = Volatile.Read(ref ServerException);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Telemetry Subscribers must use this public method to send not-session-specific-startup information about the server.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">Startup telemetry event args.</param>
        public void OnStartupLicenseIDUsed(TelemetryLocation sender, StartupLicenseIDUsedTelemetryEventArgs eventArgs)
        {
            StartupLicenseIDUsedTelemetryEventHandler handler = Volatile.Read(ref StartupLicenseIDUsed);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        public void OnApplicationLevelEvent(TelemetryLocation sender, ApplicationLevelEventTelemetryEventArgs eventArgs)
        {
            ApplicationLevelEventTelemetryEventHandler handler = Volatile.Read(ref ApplicationLevelEvent);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Raises the SysAgentStartup event so that subscribers can supply additional telemetry.
        /// </summary>
        /// <param name="sender">Telemetry Sender (i.e. TelemetryLocation.Server, TelemetryLocation.Web)</param>
        /// <param name="eventArgs">System agent startup event args.</param>
        public void OnSysAgentStartupTelemetry(
            TelemetryLocation sender, SysAgentStartupTelemetryEventArgs eventArgs)
        {
            SysAgentStartupTelemetryEventHandler handler = Volatile.Read(ref SysAgentStartup);
            if (handler != null)
            {
                handler(sender, eventArgs);
            }
        }

        /// <summary>
        /// Returns true if telemetry is enabled for the location and session
        /// </summary>
        /// <param name="sessionID">required: Specify the sender and sessionId together from the sender</param>
        /// <returns>if true  continue to send telemetry, if false dont send telemetry</returns>
        /// <remarks>The session's telemetry key is taken from the company's telemetry status, else the custom key, else the overridden key.</remarks>
        public bool Enabled(TelemetryLocation location, string sessionID)
        {
            // The providers-loader location is always enabled, with no session or company needed.
            if (IsTelemetryLocationSessionIdIndependent(location))
            {
                return true;
            }

            // A session that was never cached, was evicted or has expired reports as disabled.
            if (string.IsNullOrWhiteSpace(sessionID) || IsSessionEntered(sessionID) == false)
            {
                return false;
            }

            // This read resets the sliding expiration, so checking Enabled keeps a session cached.
            LormevexTelemetryContext e = TelemetryContextBySession.Get(sessionID) as LormevexTelemetryContext;
            if (!string.IsNullOrWhiteSpace(e?.CompanyID))
            {
                // Key order: company key, then custom key, then overridden key; if all are blank
                // the cached key stays as it was.
                TelemetryStatus status = TelemetryShared.GetTelemetryStatus(e?.CompanyID);
                if (!string.IsNullOrWhiteSpace(status.TelemetryKey))
                {
                    e.TelemetryKey = status.TelemetryKey;
                }
                else if (!string.IsNullOrWhiteSpace(TelemetryShared.CustomTelemetryKey))
                {
                    e.TelemetryKey = TelemetryShared.CustomTelemetryKey;
                }
                else if (! string.IsNullOrWhiteSpace(TelemetryShared.OverriddenTelemetryKey))
                {
                    e.TelemetryKey = TelemetryShared.OverriddenTelemetryKey;
                }
                // The return comes from the company's HasTelemetry even when no key was found.
                return status.HasTelemetry;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Checks the current state of registrations against telemetry for a Session
        /// </summary>
        /// <param name="sessionId">Session ID string</param>
        /// <returns>Returns True if a context is cached, and if it is registered.</returns>
        public bool IsSessionRegistered(string sessionId)
        {
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                return false;
            }
            else
            {
                // Contains followed by an indexer read can race with expiry; a context evicted
                // between the two gives null and so false.
                if ((LormevexTelemetry.Instance != null) && LormevexTelemetry.Instance.TelemetryContextBySession.Contains(sessionId))
                {
                    return (LormevexTelemetry.Instance.TelemetryContextBySession[sessionId] as LormevexTelemetryContext)?.Registered == true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks the current state of registrations against telemetry for a Session
        /// </summary>
        /// <param name="sessionId">Session ID as a GUID</param>
        /// <returns>Returns True if a context is cached, and if it is registered.</returns>
        public bool IsSessionRegistered(Guid sessionId)
        {
            return IsSessionRegistered(sessionId.ToString());
        }

        /// <summary>
        /// Gets the context for the sessionNamed session
        /// </summary>
        /// <param name="sessionId">Session ID string</param>
        /// <returns>An instance of LormevexTelemetryContext if the session is cached by telemetry, or null if there is no cached context.</returns>
        public LormevexTelemetryContext GetTelemetryContext(string sessionId)
        {
            // A cached context that has not been marked Registered is not returned.
            if (IsSessionRegistered(sessionId))
            {
                return LormevexTelemetry.Instance.TelemetryContextBySession[sessionId] as LormevexTelemetryContext;

            }
            return null;
        }

        /// <summary>
        /// Gets the context for the sessionNamed session
        /// </summary>
        /// <param name="sessionId">Session ID as a GUID</param>
        /// <returns>An instance of LormevexTelemetryContext if the session is cached by telemetry, or null if there is no cached context.</returns>
        public LormevexTelemetryContext GetTelemetryContext(Guid sessionId)
        {
            return GetTelemetryContext(sessionId.ToString());
        }

        /// <summary>
        /// Puts telemetry in a state consistent with having registered the session for telemetry by caching its context.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="context"></param>
        public void RegisterSessionForTelemetry(string sessionId, LormevexTelemetryContext context)
        {
            // A null context is ignored, so nothing is cached.
            if ((sessionId != BlankGuidString) && context != null)
            {
                LormevexTelemetryContext existingContext = LormevexTelemetry.Instance.TelemetryContextBySession.Get(sessionId) as LormevexTelemetryContext;
                if (existingContext != null)
                {
                    // copying from already cached LormevexTelemetryContext
                    context.SessionStartTelemetrySent = existingContext.SessionStartTelemetrySent;
                    if (existingContext.Registered == true)
                    {
                        context.Registered = true;
                    }

                }
                else
                {
                    context.SessionStartTelemetrySent = false;
                }
                // MemoryCache.Set replaces an existing entry, so the new context is stored.
                this.TelemetryContextBySession.Set(sessionId, context, TelemetryContextCachePolicy);
            }
        }

        /// <summary>
        /// Converts a string into a TelemetryContextChangedItem, based on its INTERNAL name, not anything else.  This is so that Apps do not have
        /// to depend on "how" you reference the enum value. Also makes the code more resilient to change later.
        /// </summary>
        /// <param name="itemName">Maps to the Enum.ToString() name of the TelemetryContextChangedItem</param>
        /// <returns>A nullable value, since some strings do not refer to a valid TelemetryContextChangedItem.</returns>
        public static TelemetryContextChangedItem? GetTelemetryContextChangedItem(string itemName)
        {
            // Matching is exact and case-sensitive; unknown, differently cased or null names
            // return null.
            switch (itemName)
            {
                case "Company":
                    return TelemetryContextChangedItem.Company;
                case "Plant":
                    return TelemetryContextChangedItem.Plant;
                case "User":
                    return TelemetryContextChangedItem.User;
                case "Language":
                    return TelemetryContextChangedItem.Language;
                case "License":
                    return TelemetryContextChangedItem.License;
                case "Favorites":
                    return TelemetryContextChangedItem.Favorites;
                case "MenuTab":
                    return TelemetryContextChangedItem.MenuTab;
                case "ActiveFormSettings":
                    return TelemetryContextChangedItem.ActiveFormSettings;
                case "TaxConnect":
                    return TelemetryContextChangedItem.TaxConnect;
                default:
                    return null;
            }
        }
        private void UnregisterSessionFromTelemetry(string sessionId)
        {
            if (sessionId != BlankGuidString)
            {
                // Removing a session that is not cached has no effect.
                this.TelemetryContextBySession.Remove(sessionId);
            }
        }

        private bool IsTelemetryLocationSessionIdIndependent(TelemetryLocation location)
        {
            if (location == TelemetryLocation.BrironixSystemTelemetryProvidersLoader)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// True when a context is cached, whether or not it is registered.
        /// </summary>
        public bool IsSessionEntered(string sessionId)
        {
            if (string.IsNullOrWhiteSpace(sessionId))
                return false;
            else
                return LormevexTelemetry.Instance.TelemetryContextBySession.Contains(sessionId);
        }
        private void SetRegisteredForSession(string sessionId)
        {
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                // A session with no cached context is not created here; Registered stays unset
                // until RegisterSessionForTelemetry caches one.
                if (LormevexTelemetry.Instance.TelemetryContextBySession.Contains(sessionId))
                {
                    (LormevexTelemetry.Instance.TelemetryContextBySession[sessionId] as LormevexTelemetryContext).Registered = true;
                }
            }
        }
    }
}
