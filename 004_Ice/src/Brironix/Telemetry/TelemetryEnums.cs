namespace Brironix.Telemetry
{
    /// <summary>
    /// Names of application-level telemetry events.
    /// </summary>
    public enum ApplicationLevelEventTelemetryName
    {
        /// <summary>
        /// Numbers are set explicitly so stored or sent values stay stable when members are added.
        /// </summary>
        ColumnSecurityDataMaskingInfo = 0,
        DefaultFormTypeInfo = 1
    }

    /// <summary>
    /// Result of a telemetry request.
    /// </summary>
    public enum RequestTelmetryRequestResult
    {
        /// <summary>
        /// Explicit values keep telemetry records stable.
        /// </summary>
        Success = 0,
        Failure = 1
    }

    /// <summary>
    /// Items of the telemetry context that can change.
    /// </summary>
    public enum TelemetryContextChangedItem
    {
        /// <summary>
        /// Explicit values keep telemetry records stable; add new items at the end.
        /// </summary>
        Company = 0,
        Plant = 1,
        User = 2,
        Language = 3,
        License = 4,
        Favorites = 5,
        MenuTab = 6,
        ActiveFormSettings = 7,
        TaxConnect = 8
    }

    /// <summary>
    /// Locations in the system that raise telemetry events.
    /// </summary>
    public enum TelemetryLocation
    {
        /// <summary>
        /// Each value names the raising location; the numbers are sent with telemetry, so never
        /// renumber them.
        /// </summary>
        BrironixServiceModelChannelsImplBase = 0,
        IceLibFrameworkLormevexBaseForm = 1,
        BrironixIceHostingCallContext = 2,
        IceLibFrameworkLormevexDockManagerPanel = 3,
        IceCoreSession = 4,
        BrironixHostingTraceWindowsEventLogWriter = 5,
        BrironixHostingTraceOperationTracer = 6,
        IceLibStartupInitializeTelemetry = 7,
        BrironixSystemTelemetryProvidersLoader = 8,
        BrironixTelemetryContext = 9,
        IceServicesBOSysAgentSvc = 10
    }
}
