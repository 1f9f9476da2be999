namespace Brironix.Telemetry
{
    using System;

    /// <summary>
    /// Builds and raises the telemetry events of the client call path.
    /// </summary>
    public static class TelemetryCommon
    {
        /// <summary>
        /// Raises the client-to-server request event for one completed service call: the round
        /// trip is the duration, and the total, BPM, BPM data form and channel times and the retry
        /// count go in as metrics.
        /// </summary>
        public static void TriggerClientRequestTelemetry(Guid sessionID, string appServerUri, string serviceName, string methodName, DateTime requestStart, TimeSpan roundTripTime, TimeSpan totalTime, TimeSpan bpmTime, TimeSpan bpmDataFormTime, TimeSpan channelTime, int retries)
        {
            var eventArgs = new RequestEventTelemetryEventArgs(sessionID)
            {
                Duration = roundTripTime,
                RequestTime = new DateTimeOffset(requestStart),
                RequestUrl = new ServerRequestUri { AppServerUrl = appServerUri, ServiceName = serviceName, MethodName = methodName },
                RequestResult = RequestTelmetryRequestResult.Success,
                ServerSourced = false
            };
            eventArgs.AddMetrics(totalTime, bpmTime, bpmDataFormTime, channelTime, retries);

            LormevexTelemetry.Instance.OnClientToServerRequest(TelemetryLocation.BrironixServiceModelChannelsImplBase, eventArgs);
        }
    }
}
