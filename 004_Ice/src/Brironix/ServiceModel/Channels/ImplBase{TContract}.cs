/*
 * Wraps calls to a WCF service contract in a fixed per-call sequence that CallOperation strings
 * together. HandleContractInitCall reads the tracing and telemetry switches and resets the retry
 * counter. HandleContractBeforeCall gets a channel, opens an OperationContextScope and writes the
 * request headers. HandleContractAfterCall reads the response headers and runs the BPM context
 * handlers, and HandleContractFinally closes the scope and emits the trace packet and telemetry.
 * On failure ShouldRethrowNonRetryableException chooses between rethrowing and retrying, and
 * HandlePrepareForRetry closes the channel and waits. The stopwatches, trace lists, scope and
 * RetryCount are unsynchronized instance fields shared by these steps.
 */
namespace Brironix.ServiceModel.Channels
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;

    using Ice.Bpm;
    using Ice.Bpm.Context;
    using Ice.Common;
    using Ice.Diagnostics;
    using Ice.Shared.Wcf;
    using Ice.Shared.Wcf.StandardBindings;

    using ServiceModel.Headers;

    using Telemetry;

    public class ImplBase<TContract> : ImplBase
        where TContract : class
    {
        // **Design Decision: Chosen to make it easier to work with than relying on constants
        public static readonly string UriPath = WcfHelper.GetUriPath(typeof(TContract));

        /// <summary>
        /// Obtained from ChannelEntryCache for this binding, address and credentials. It either
        /// hands out its own contract or creates new channels for the local-channel mode.
        /// </summary>
        private readonly ChannelEntry<TContract> channelEntry;
        /// <summary>
        /// True only when the last constructor is given useCachedChannel false. In that case this
        /// instance creates, expires and closes its own channel instead of using the entry's
        /// contract.
        /// </summary>
        private readonly bool useLocalChannel;
        /// <summary>
        /// Null means no expiry. It is set only when ChannelEntry.ChannelTimeToLive is positive at
        /// the moment a local channel is created.
        /// </summary>
        private DateTime? localChannelExpires;
        private TContract localChannel;

        private List<TracePacketElement> traceParamValues;
        private List<TracePacketElement> traceReturnValues;
        private DateTime traceStart;

        private String traceServerTrace = string.Empty;
        private OperationContextScope osc;
        /// <summary>
        /// Attempts left in the current call. It is reset to OperationRetryCount at the start of
        /// each call and decremented by HandlePrepareForRetry.
        /// </summary>
        private int _retryCount;

        protected CallContextManager callcontextMan = new CallContextManager();

        /// <summary>
        /// The four short constructors all pass useCachedChannel true, so they use the entry's
        /// contract; only the last constructor can ask for a private channel.
        /// </summary>
        public ImplBase(Binding binding, EndpointAddress endpointAddress, System.ServiceModel.Description.ClientCredentials credentials)
            : this(endpointAddress, binding, credentials, true)
        {
        }

        public ImplBase(Binding binding, Uri targetUri, System.ServiceModel.Description.ClientCredentials credentials, EndpointIdentity identity)
            : this(new EndpointAddress(targetUri, identity), binding, credentials, true)
        {
        }

        public ImplBase(Binding binding, Uri targetUri, EndpointIdentity identity)
            : this(new EndpointAddress(targetUri, identity), binding, null, true)
        {
        }

        public ImplBase(Binding binding, Uri targetUri)
            : this(new EndpointAddress(targetUri), binding, null, true)
        {
        }

        public ImplBase(EndpointAddress address, Binding binding,
                        System.ServiceModel.Description.ClientCredentials credentials, bool useCachedChannel)
        {
            this.channelEntry = ChannelEntryCache.GetChannelEntry<TContract>(binding, address, credentials);
            this.useLocalChannel = !useCachedChannel;
        }

        [Obsolete]
        public override System.ServiceModel.Description.ClientCredentials ClientCredentials
        {
            // Get credentials to use for authenticating the user.
            get
            {
                // Reads the credentials through the non-generic ChannelEntry view of the same
                // entry.
                return ((ChannelEntry)this.channelEntry).ClientCredentials;
            }
        }

        /// <summary>
        /// Used by the client to indicate how many times the WCF call should be retried.
        /// </summary>
        public int RetryCount
        {
            get { return this._retryCount; }
            set { this._retryCount = value; }
        }

        /// <summary>
        /// Unhooking Closing first stops the factory from calling back into a disposed instance.
        /// CloseCurrentChannel(true) closes only a local channel and leaves the entry's channel
        /// alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.channelEntry != null && this.channelEntry.ChannelFactory != null)
                {
                    this.channelEntry.ChannelFactory.Closing -= this.ChannelFactory_Closing;
                }

                this.CloseCurrentChannel(true);

                if (this.osc != null)
                {
                    this.osc.Dispose();
                    this.osc = null;
                }

                if (this.callcontextMan != null)
                {
                    this.callcontextMan.Dispose();
                    this.callcontextMan = null;
                }
            }

            base.Dispose(disposing);
        }

        public override void SetOperationTimeout(TimeSpan operationTimeout)
        {
            this.channelEntry.SetOperationTimeout(operationTimeout);
        }

        public override void SetAuthToken(string authToken)
        {
            // A null or empty token changes nothing, including an auth header set earlier.
            // Otherwise the binding is checked first, and the old header is removed before the new
            // one is added, so only one AuthTokenHeader is sent.
            if (!string.IsNullOrEmpty(authToken))
            {
                if (BindingName.IsInsecureTransport(this.ChannelEntry.Binding as CustomBinding))
                {
                    throw new NotSupportedException("Authentication token cannot be used with this binding");
                }

                this.RequestHeaders.Remove<Brironix.Hosting.AuthTokenHeader>();
                this.RequestHeaders.Add(
                    new Brironix.Hosting.AuthTokenHeader
                    {
                        Token = authToken
                    });
            }
        }

        // Returns an appropriate value to use as a channel proxy (might be a caching layer)
        protected TContract GetChannel()
        {
            // Local mode reuses one channel until it expires or is closed; otherwise every call
            // asks the entry's GetContract.
            TContract ret;

            // Expiry is checked against local time on each call. With a 300-second TTL, a channel
            // created at time T is closed and replaced by the first call after T+300 s.
            if (this.useLocalChannel)
            {
                // Check if we've exceeded the local channel TTL (if we're limiting it) and close
                if (this.localChannel != null
                    && this.localChannelExpires.HasValue
                    && this.localChannelExpires.Value < DateTime.Now)
                {
                    this.CloseCurrentChannel(true);
                }

                // Channel needs to be created IMMEDIATELY after closing the channel
                if (this.localChannel == null)
                {
                    this.localChannel = this.channelEntry.CreateNewChannel();

                    if (ChannelEntry.ChannelTimeToLive.TotalSeconds > 0)
                    {
                        this.localChannelExpires = DateTime.Now + ChannelEntry.ChannelTimeToLive;
                    }

                    // Hook the ChannelFactory's Closing event so the contract will be disposed
                    // appropriately when the App Domain is unloaded
                    this.channelEntry.ChannelFactory.Closing -= this.ChannelFactory_Closing;
                    // Removing before adding keeps a single subscription however often the channel
                    // is recreated. A delegate can be subscribed more than once, and removing an
                    // absent one does nothing.
                    this.channelEntry.ChannelFactory.Closing += this.ChannelFactory_Closing;
                }

                ret = this.localChannel;
            }
            else
            {
                ret = this.channelEntry.GetContract();
            }

            return ret;
        }

        protected int HandlePrepareForRetry()
        {
            if (this.tracing || this.telemetryEnabled)
            {
                // Start resumes totalStopwatch if an earlier HandleContractFinally has stopped it,
                // and does nothing if it is still running.
                this.totalStopwatch.Start();
            }

            // RetryCount goes down before the wait, so the attempt number passed on is
            // OperationRetryCount minus the remaining count. With OperationRetryCount 3, the first
            // retry waits for attempt 1 and the second for attempt 2.
            this.RetryCount--;
            // Without onlyIfLocal this closes the local channel, so GetChannel builds a new one;
            // on the shared path it calls the entry's CloseChannel instead.
            this.CloseCurrentChannel();

            // Wait before the next attempt
            Thread.Sleep(CalculateRetryWait(this.OperationRetryCount - this.RetryCount));

            return this.RetryCount;
        }

        protected virtual string ServiceName
        {
            get
            {
                return this.GetType().FullName;
            }
        }

        protected OperationContextScope OpContextScope
        {
            get { return this.osc; }
        }

        protected List<TracePacketElement> TraceParamValues
        {
            get { return this.traceParamValues; }
        }

        protected List<TracePacketElement> TraceReturnValues
        {
            get { return this.traceReturnValues; }
        }

        /// <summary>
        /// The trace lists exist only after HandleContractInitCall has found tracing or telemetry
        /// enabled, and they are null otherwise, so these Add methods depend on that case.
        /// </summary>
        protected void AddTraceParam(string name, string dataType, string ioType, object initialValue)
        {
            this.traceParamValues.Add(new TracePacketElement(name, dataType, ioType, initialValue));
        }

        protected void AddTraceReturnValue(string name, string dataType, string ioType, object initialValue)
        {
            this.traceReturnValues.Add(new TracePacketElement(name, dataType, ioType, initialValue));
        }

        protected Stopwatch TraceStopWatch
        {
            get { return this.roundTripStopwatch; }
        }

        /// <summary>
        /// Created only by HandleContractInitCall when tracing or telemetry is on; every use in
        /// this class is guarded by the same flag test.
        /// </summary>
        private Stopwatch totalStopwatch = null;
        private Stopwatch bpmStopwatch = null;
        private Stopwatch bpmDataFormStopwatch = null;
        private Stopwatch channelStopwatch = null;
        private Stopwatch roundTripStopwatch = null;

        /// <summary>
        /// Read afresh at each HandleContractInitCall, so a change to the trace or telemetry
        /// setting takes effect from the next call.
        /// </summary>
        private bool tracing;
        private bool telemetryEnabled;

        /// <summary>
        /// BPM initialization is timed by bpmStopwatch. SetBO hands this instance to the call
        /// context manager before InitCall receives BpmContext.
        /// </summary>
        [DebuggerStepThrough]
        protected void HandleContractInitCall(bool includeBpm)
        {
            this.HandleContractInitCall();

            if (includeBpm)
            {
                if (this.tracing || this.telemetryEnabled)
                {
                    this.bpmStopwatch.Start();
                }

                callcontextMan.SetBO(this);
                callcontextMan.InitCall(this.BpmContext);

                if (this.tracing || this.telemetryEnabled)
                {
                    this.bpmStopwatch.Stop();
                }
            }
        }

        /// <summary>
        /// Telemetry is decided per session through SessionID. When either switch is on,
        /// totalStopwatch starts here and fresh trace lists replace those of the previous call.
        /// </summary>
        [DebuggerStepThrough]
        protected void HandleContractInitCall()
        {
            this.tracing = DataTracer.TraceVerbose;

            this.telemetryEnabled = Telemetry.LormevexTelemetry.Instance.Enabled(Telemetry.TelemetryLocation.BrironixServiceModelChannelsImplBase, this.SessionID.ToString());

            if (this.tracing || telemetryEnabled)
            {
                this.totalStopwatch = Stopwatch.StartNew();
                this.bpmStopwatch = new Stopwatch();
                this.bpmDataFormStopwatch = new Stopwatch();
                this.channelStopwatch = new Stopwatch();
                this.roundTripStopwatch = new Stopwatch();
                this.traceStart = DateTime.Now;
                this.traceParamValues = new List<TracePacketElement>();
                this.traceReturnValues = new List<TracePacketElement>();
            }

            // Retries are reset at the start of each call; the counter of attempts left starts at
            // the configured retry count.
            this.RetryCount = this.OperationRetryCount;
            // The scope reference from an earlier call is dropped here, and
            // HandleContractBeforeCall creates a new one.
            this.osc = null;
        }

        /// <summary>
        /// The OperationContextScope has to be opened on the channel before SetHeaders runs,
        /// because AddOutgoingHeaders writes only into an existing operation context. The
        /// round-trip stopwatch starts last, so it covers just the caller's invocation of the
        /// service.
        /// </summary>
        protected TContract HandleContractBeforeCall()
        {
            if (this.tracing || this.telemetryEnabled)
            {
                this.channelStopwatch.Start();
            }

            var service = this.GetChannel();

            if (this.tracing || this.telemetryEnabled)
            {
                this.channelStopwatch.Stop();
            }

            this.osc = new OperationContextScope((IContextChannel)service);

            if (this.tracing || this.telemetryEnabled)
            {
                // **** Note: Order matters - Start
                if (DataTracer.IncludeServerTrace)
                {
                    // Cleared so that a value from an earlier call is not reported unless this
                    // call's response carries a CallerTrace header.
                    this.traceServerTrace = null;

                    // Trace flags are added only when the caller has set neither TraceSettings nor
                    // TraceFlags. An empty client list is filled once from DataTracer and then
                    // kept on the instance for later calls.
                    if (!this.RequestHeaders.Contains(typeof(Brironix.Hosting.Trace.TraceSettings))
                        && !this.RequestHeaders.Contains(typeof(Brironix.Hosting.Trace.TraceFlags)))
                    {
                        // Need to populate server trace flags from config settings - or use client flags
                        if (!this.ServerTraceFlags.Any())
                        {
                            this.ServerTraceFlags = new List<string>(DataTracer.ServerTraceFlags.ToArray());
                        }

                        var traceFlags = new Brironix.Hosting.Trace.TraceFlags();
                        traceFlags.FlagList.AddRange(this.ServerTraceFlags);
                        this.RequestHeaders.Add(traceFlags);
                    }
                }

                if (DataTracer.TraceCallContextDataSet && this.BpmContext != null && this.traceParamValues != null)
                {
                    // Checked by name, ignoring case, so retries and repeated calls on the same
                    // lists add the parameter only once. Copy snapshots the DataSet, so later
                    // changes to BpmContext do not alter the traced value.
                    if (!this.traceParamValues.Where(traceParams => traceParams.ParamName.Equals("CallContext", StringComparison.InvariantCultureIgnoreCase)).Any())
                    {
                        this.AddTraceParam(
                            "CallContext",
                            "Ice.Bpm.Context.ContextDataSet",
                            "ref",
                            this.BpmContext.Copy());
                    }
                }

                // **** Note: Order matters - End
            }


            // TraceSettings is stripped whenever verbose tracing or server trace is off, even when
            // telemetry alone is enabled.
            if (!this.tracing || !DataTracer.IncludeServerTrace)
            {
                if (this.RequestHeaders.Contains(typeof(Brironix.Hosting.Trace.TraceSettings)))
                {
                    this.RequestHeaders.Remove(typeof(Brironix.Hosting.Trace.TraceSettings));
                }
            }

            this.SetHeaders();

            if (this.tracing || this.telemetryEnabled)
            {
                this.roundTripStopwatch.Start();
            }

            return service;
        }

        /// <summary>
        /// Returns false when the BPM context handlers ask for another round; CallOperation then
        /// calls the operation again.
        /// </summary>
        protected bool HandleContractAfterCall(bool includeBpm)
        {
            this.HandleContractAfterCall();

            if (includeBpm)
            {
                if (this.tracing || this.telemetryEnabled)
                {
                    this.bpmDataFormStopwatch.Start();
                }

                if (!callcontextMan.RunContextHandlers(this.BpmContext))
                {
                    // Setting RetryCount one above OperationRetryCount makes it differ from the
                    // configured count. A failure on the repeated call then takes the
                    // failure-handler branch of ShouldRethrowNonRetryableException whenever a
                    // handler exists.
                    this.RetryCount = this.OperationRetryCount + 1;

                    if (this.tracing || this.telemetryEnabled)
                    {
                        this.bpmDataFormStopwatch.Stop();
                    }

                    return false;
                }

                if (this.tracing || this.telemetryEnabled)
                {
                    this.bpmDataFormStopwatch.Stop();
                }
            }

            return true;
        }

        /// <summary>
        /// Stops the round-trip timer, then rebuilds ResponseHeaders while the call's scope is
        /// still open. With ReturnDataVerbose the return-value list is emptied, and the server
        /// trace text is taken from a CallerTrace response header when one is present.
        /// </summary>
        protected void HandleContractAfterCall()
        {
            if (this.tracing || this.telemetryEnabled)
            {
                this.roundTripStopwatch.Stop();
            }

            this.SetReturnHeaders();

            if (this.tracing || this.telemetryEnabled)
            {
                if (DataTracer.ReturnDataVerbose)
                {
                    this.traceReturnValues.Clear();
                }

                if (DataTracer.IncludeServerTrace)
                {
                    var trace = this.ResponseHeaders.Find<Brironix.Hosting.Trace.CallerTrace>();

                    if (trace != null)
                    {
                        this.traceServerTrace = trace.Trace.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the caller should rethrow the original exception and false when it
        /// should retry. For service faults and some security faults, it throws a translated
        /// exception itself instead.
        /// </summary>
        internal protected bool ShouldRethrowNonRetryableException(Exception ex, params DataSet[] dataSets)
        {
            if (tracing || telemetryEnabled)
            {
                roundTripStopwatch.Stop();
            }

            // Set first, so the call context is marked for clearing unless one of the retry paths
            // below resets the flag.
            callcontextMan.NeedClearState = true;

            this.OnExceptionThrown(ex);

            var faultEx = ex as System.ServiceModel.FaultException<Ice.Common.BrironixFaultDetail>;

            if (faultEx != null)
            {
                var exOut = faultEx.Detail.GetExceptionFromFault(faultEx, dataSets);
                // Only the exact InvalidTokenException type triggers this path. The next
                // SetHeaders then asks GetAccessTokenFunc for a refreshed token, and the call is
                // retried.
                if (exOut.GetType() == typeof(InvalidTokenException))
                {
                    this._needToRefreshAccessToken = true;
                    return false;
                }

                // Any other fault is thrown as its translated exception, tagged with the server's
                // correlation id.
                exOut.Data.Add("CorrelationID", faultEx.Detail.CorrelationId);
                throw exOut;
            }

            var securityEx = ex as System.ServiceModel.Security.MessageSecurityException;
            if (securityEx != null)
            {
                // A security fault whose inner fault code is named UnauthorizedAccessException
                // becomes a System.UnauthorizedAccessException; any other MessageSecurityException
                // is rethrown as it is.
                if (securityEx.InnerException is System.ServiceModel.FaultException
                    && (securityEx.InnerException as System.ServiceModel.FaultException).Code.Name == "UnauthorizedAccessException")
                {
                    throw new System.UnauthorizedAccessException(securityEx.InnerException.Message, securityEx);
                }

                return true;
            }

            if (!IsRetryableException(ex))
            {
                return true;
            }

            // RetryCount differs from OperationRetryCount once a retry has happened or the BPM
            // handlers have asked for another round. Take OperationRetryCount 2 and no failure
            // handler: failure one sees 2 and retries (count 1), failure two sees 1 and retries
            // (count 0), and failure three sees 0 and rethrows, so three attempts in all. With
            // OperationRetryCount 0, the first failure rethrows.
            if (this.RetryCount != this.OperationRetryCount && this.CommunicationFailureHasHandler())
            {
                this.CloseCurrentChannel();

                if (this.OnCommunicationFailure(ex))
                {
                    return true;
                }

                // When OnCommunicationFailure returns false, RetryCount becomes 1.
                // HandlePrepareForRetry then brings it to 0 and waits for attempt number
                // OperationRetryCount, for example 3 when three retries are configured.
                this.RetryCount = 1;
                callcontextMan.NeedClearState = false;
                return false;
            }

            if (this.RetryCount > 0)
            {
                // Only this path logs the exception through DataTracer before the retry.
                DataTracer.WriteException(ex);
                this.CloseCurrentChannel();
                callcontextMan.NeedClearState = false;
                return false;
            }

            return true;
        }

        internal ChannelEntry ChannelEntry
        {
            get { return this.channelEntry; }
        }

        /// <summary>
        /// With onlyIfLocal true, only a private channel is closed. Dispose and GetChannel pass
        /// true, so they never close the entry's channel.
        /// </summary>
        private void CloseCurrentChannel(bool onlyIfLocal = false)
        {
            if (this.useLocalChannel)
            {
                if (this.localChannel != null)
                {
                    try
                    {
                        this.channelEntry.CloseChannel(this.localChannel);
                    }
                    finally
                    {
                        // Cleared in finally so that a close that throws still leaves no channel,
                        // and the next GetChannel creates a new one.
                        this.localChannel = default(TContract);
                    }
                }
            }
            else if (!onlyIfLocal)
            {
                this.channelEntry.CloseChannel();
            }
        }

        /// <summary>
        /// Runs after every attempt from CallOperation's finally block. Each attempt therefore
        /// disposes its own scope, finishes its BPM call and writes its own trace packet and
        /// telemetry.
        /// </summary>
        protected void HandleContractFinally(string methodName, string returnTypeStr, bool includeBpm = false)
        {
            if (this.osc != null)
            {
                this.osc.Dispose();
                this.osc = null;
            }

            if (includeBpm)
            {
                if (this.tracing || this.telemetryEnabled)
                {
                    this.bpmDataFormStopwatch.Start();
                }

                callcontextMan.FinishCall(this.BpmContext);

                if (this.tracing || this.telemetryEnabled)
                {
                    this.bpmDataFormStopwatch.Stop();
                }
            }

            var operationRoundTripTime = new TimeSpan();

            if (this.tracing || this.telemetryEnabled)
            {
                // The round-trip time is copied only for telemetry. The trace packet is built
                // whenever either switch is on, but it is written only when tracing is on.
                if (this.telemetryEnabled)
                {
                    operationRoundTripTime = this.roundTripStopwatch.Elapsed;
                }

                TracePacket tracePacket;
                // Return values go into the packet only with ReturnDataVerbose; otherwise null is
                // passed.
                if (DataTracer.ReturnDataVerbose)
                {
                    tracePacket = new TracePacket(this.ServiceName, methodName, this.traceStart, this.roundTripStopwatch.ElapsedMilliseconds, this.traceParamValues, this.traceReturnValues, returnTypeStr, this.traceServerTrace, this.AppServerUri, this.CorrelationId);
                }
                else
                {
                    tracePacket = new TracePacket(this.ServiceName, methodName, this.traceStart, this.roundTripStopwatch.ElapsedMilliseconds, this.traceParamValues, null, returnTypeStr, this.traceServerTrace, this.AppServerUri, this.CorrelationId);
                }

                this.traceServerTrace = null;

                this.totalStopwatch.Stop();

                if (tracing)
                {
                    this.SetDiagnosticInformation(ref tracePacket);
                    DataTracer.WritePacket(tracePacket);
                }

                if (telemetryEnabled)
                {
                    // The reported retry count is OperationRetryCount minus the attempts left, for
                    // example 2 when a call configured for 3 retries ended with 1 left.
                    TelemetryCommon.TriggerClientRequestTelemetry(this.SessionID, this.AppServerUri, this.ServiceName, methodName, this.traceStart, operationRoundTripTime, this.totalStopwatch.Elapsed, this.bpmStopwatch.Elapsed, this.bpmDataFormStopwatch.Elapsed, this.channelStopwatch.Elapsed, this.OperationRetryCount - this.RetryCount);
                }
            }
        }

        /// <summary>
        /// One service operation through the steps above: init, channel and headers, the call,
        /// return headers (with includeBpm, the BPM context handlers, calling again while they ask
        /// for one more step), retry of a retryable failure, fault translation and the trace packet.
        /// </summary>
        protected TResult CallOperation<TResult>(string methodName, string returnTypeStr, bool includeBpm, Func<TContract, TResult> operation)
        {
            // Init runs once per CallOperation, so timers and trace lists accumulate over all
            // attempts, while each attempt reports separately from HandleContractFinally.
            this.HandleContractInitCall(includeBpm);
            this.RetryCount = this.OperationRetryCount;

            TResult result = default(TResult);
            bool again;
            do
            {
                again = false;
                try
                {
                    TContract service = this.HandleContractBeforeCall();
                    result = operation(service);
                    // A false result from the BPM handlers loops again without lowering
                    // RetryCount.
                    again = !this.HandleContractAfterCall(includeBpm);
                }
                catch (Exception ex)
                {
                    // ShouldRethrowNonRetryableException may throw a translated exception itself.
                    // A true result rethrows the original exception with its stack intact.
                    if (this.ShouldRethrowNonRetryableException(ex))
                    {
                        throw;
                    }

                    // The returned count is not used here. The loop ends only on success without a
                    // BPM request, or when an exception escapes.
                    this.HandlePrepareForRetry();
                    again = true;
                }
                finally
                {
                    this.HandleContractFinally(methodName, returnTypeStr, includeBpm);
                }
            }
            while (again);

            return result;
        }

        /// <summary>
        /// Cuts UriPath plus four more characters off the end of the absolute endpoint URI. For a
        /// 40-character URI and a 12-character UriPath, the first 24 characters are returned. A
        /// missing entry or endpoint, a non-positive cut point or any exception gives an empty
        /// string.
        /// </summary>
        internal override string AppServerUri
        {
            get
            {
                try
                {
                    var entry = this.ChannelEntry;
                    if (entry != null)
                    {
                        var ep = entry.EndpointAddress;
                        if (ep != null)
                        {
                            string s = ep.Uri.AbsoluteUri;
                            int i = s.Length - UriPath.Length - 4;
                            if (i > 0)
                            {
                                return s.Substring(0, i);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                return "";
            }
        }

        /// <summary>
        /// Runs once per attempt, so every attempt gets a new CorrelationId.
        /// </summary>
        protected virtual void SetHeaders()
        {
            // A SessionInfo header with a non-empty id is kept unchanged. One with an empty id is
            // removed, given this.SessionID and added back, and if there is none a new header is
            // created.
            if (!this.SessionID.Equals(Guid.Empty))
            {
                var sessionClient = this.RequestHeaders.Find<Brironix.Hosting.SessionInfo>();

                if (sessionClient == null || sessionClient.SessionID.Equals(Guid.Empty))
                {
                    if (sessionClient != null)
                    {
                        this.RequestHeaders.Remove(sessionClient);
                    }
                    else
                    {
                        sessionClient = new Brironix.Hosting.SessionInfo();
                    }

                    sessionClient.SessionID = this.SessionID;
                    this.RequestHeaders.Add(sessionClient);
                }
            }

            // Note: Backward compat support add call settings only if provided
            if (this.CallSettings != null)
            {
                // CallSettings, License and the token header are each replaced rather than added
                // twice, and only when a value is present. When the value is missing, an earlier
                // header stays.
                var settings = this.RequestHeaders.Find<Brironix.Hosting.CallSettings>();
                if (settings != null)
                {
                    this.RequestHeaders.Remove(settings);
                }

                this.RequestHeaders.Add(this.CallSettings);
            }

            if (!string.IsNullOrEmpty(this.LicenseType))
            {
                var claimedLicense = this.RequestHeaders.Find<Brironix.Hosting.License>();
                if (claimedLicense != null)
                {
                    this.RequestHeaders.Remove(claimedLicense);
                }

                this.RequestHeaders.Add(new Brironix.Hosting.License { Claimedlicense = this.LicenseType });
            }

            var adToken = this.SetAzureADTokenHeader();

            if (adToken != null)
            {
                var adTokenHeader = this.RequestHeaders.Find<Brironix.Hosting.AzureADToken>();
                if (adTokenHeader != null)
                {
                    this.RequestHeaders.Remove(adTokenHeader);
                }

                this.RequestHeaders.Add(adToken);
            }

            // The context header always goes out fresh: any existing one is removed, and
            // BpmContextHeader, which SetReturnHeaders updates from the last response, is added if
            // it is set.
            var inboundContext = this.RequestHeaders.Find<ContextHeader>();
            if (inboundContext != null)
            {
                this.RequestHeaders.Remove(inboundContext);  // get rid of the possibly-stale context, before going *OUT*
            }

            if (this.BpmContextHeader != null)
            {
                this.RequestHeaders.Add(this.BpmContextHeader);
            }

            this.CorrelationId = Guid.NewGuid();
            var trackingInfo = this.RequestHeaders.Find<Brironix.Hosting.CallInfo>();

            if (trackingInfo == null)
            {
                this.RequestHeaders.Add(
                    new Brironix.Hosting.CallInfo
                    {
                        CorrelationId = this.CorrelationId
                    });
            }
            else
            {
                trackingInfo.CorrelationId = this.CorrelationId;
            }

            AddOutgoingHeaders(this.RequestHeaders);
        }

        /// <summary>
        /// Copies every request header into the current operation context's outgoing message and
        /// adds a fixed CommunicationType header. Without an operation context, nothing is written.
        /// </summary>
        static void AddOutgoingHeaders(IEnumerable<ICallHeader> headers)
        {
            if (WcfHelper.HasOperationContext())
            {
                foreach (var header in headers)
                {
                    WcfHelper.AddOutgoingMessageHeader(header.Name, header.Namespace, header);
                }

                WcfHelper.AddOutgoingMessageHeader("CommunicationType", "urn:epic:headers:CommunicationType", "WcfImplBase");
            }
        }

        /// <summary>
        /// The refresh flag set by an InvalidTokenException is passed once and then cleared, so
        /// only the next token request forces a refresh. A null or empty token yields no header.
        /// </summary>
        private Brironix.Hosting.AzureADToken SetAzureADTokenHeader()
        {
            if (this.GetAccessTokenFunc == null)
            {
                return null;
            }

            string authToken = this.GetAccessTokenFunc(this._needToRefreshAccessToken);
            this._needToRefreshAccessToken = false;

            if (string.IsNullOrEmpty(authToken))
            {
                return null;
            }

            return new Brironix.Hosting.AzureADToken() { Token = authToken };
        }

        /// <summary>
        /// ResponseHeaders is rebuilt from scratch on each call, using only incoming headers whose
        /// namespace matches one of five known values; others are ignored. If no incoming headers
        /// are available, the collection stays empty. A ContextHeader is also kept in
        /// BpmContextHeader for the next request.
        /// </summary>
        protected virtual void SetReturnHeaders()
        {
            ResponseHeaders.Clear();
            var incoming = Ice.Shared.Wcf.WcfHelper.GetIncomingMessageHeaders();
            if (incoming != null)
            {
                foreach (var header in incoming)
                {
                    switch (header.Namespace)
                    {
                        case "urn:epic:headers:CallerTrace":
                            ResponseHeaders.Add(
                                incoming.GetHeader<Brironix.Hosting.Trace.CallerTrace>(header.Name, header.Namespace));
                            break;
                        case "urn:epic:headers:License":
                            ResponseHeaders.Add(incoming.GetHeader<Brironix.Hosting.License>(header.Name, header.Namespace));
                            break;
                        case "urn:epic:headers:SessionInfo":
                            ResponseHeaders.Add(incoming.GetHeader<Brironix.Hosting.SessionInfo>(header.Name, header.Namespace));
                            break;
                        case "urn:epic:headers:ContextHeader":
                            this.BpmContextHeader = incoming.GetHeader<ContextHeader>(header.Name, header.Namespace);
                            this.ResponseHeaders.Add(this.BpmContextHeader);
                            break;
                        case "urn:epic:headers:Telemetry":
                            this.ResponseHeaders.Add(incoming.GetHeader<Telemetry.TelemetryHeader>(header.Name, header.Namespace));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a sibling implementation for another URI from this entry's credentials, binding
        /// and identity and this instance's token function. The timeout is cast to whole seconds,
        /// so 90.7 s becomes 90.
        /// </summary>
        internal override TImpl Clone<TImpl>(Uri implUri)
        {
            return Ice.Shared.Wcf.Channels.ImplFactoryHelper.CreateImpl<TImpl>(implUri, null, Guid.Empty, this.channelEntry.ClientCredentials,
                (int)this.channelEntry.OperationTimeout.TotalSeconds,
                this.channelEntry.Binding,
                this.channelEntry.EndpointAddress.Identity,
                Guid.Empty, true, this.GetAccessTokenFunc);
        }

        /// <summary>
        /// When the factory closes, the private channel is closed and cleared, so a later
        /// GetChannel builds a new one.
        /// </summary>
        private void ChannelFactory_Closing(object sender, EventArgs e)
        {
            this.channelEntry.CloseChannel(this.localChannel);
            this.localChannel = default(TContract);
        }

        /// <summary>
        /// Copies the elapsed milliseconds of each timer and the number of retries used into the
        /// packet. It is called only when tracing is on, and then all timers exist.
        /// </summary>
        private void SetDiagnosticInformation(ref TracePacket tracePacket)
        {
            var diagPacket = new DiagnosticPacket();
            diagPacket.TotalTime = this.totalStopwatch.ElapsedMilliseconds;
            diagPacket.BpmTime = this.bpmStopwatch.ElapsedMilliseconds;
            diagPacket.BpmDataFormTime = this.bpmDataFormStopwatch.ElapsedMilliseconds;
            diagPacket.ChannelTime = this.channelStopwatch.ElapsedMilliseconds;
            diagPacket.Retries = this.OperationRetryCount - this.RetryCount;

            tracePacket.DiagnosticPacket = diagPacket;
        }
    }
}
