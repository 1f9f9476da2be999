namespace Brironix.Telemetry
{
    using System;

    #region Instance-Level

    /// <summary>
    /// Event handler for the FormLoadTelemetry
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void FormLoadTelemetryEventHandler(TelemetryLocation sender, PageLoadTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for the TabNavigationTelemetry
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void TabNavigationTelemetryEventHandler(TelemetryLocation sender, TabNavigationTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for the FormClosingTelemetry
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void FormOpenCloseTelemetryEventHandler(TelemetryLocation sender, FormOpenCloseTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for the ToolClickTelemetry
    /// </summary>
    /// <param name="sender">Object that is sending the event</param>
    /// <param name="eventArgs">Event argument object for this event type</param>
    public delegate void ToolClickTelemetryEventHandler(TelemetryLocation sender,ToolClickTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for the SysAgentStartup
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void SysAgentStartupTelemetryEventHandler(TelemetryLocation sender, SysAgentStartupTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for the SessionStartStop
    /// </summary>
    /// <param name="sender">Object that is sending the event</param>
    /// <param name="eventArgs">Event argument object for this event type</param>
    public delegate void SessionStartStopTelemetryEventHandler(TelemetryLocation sender,SessionStartStopTelemetryEventArgs eventArgs);    

    /// <summary>
    /// Event handler for a change of the instance-level telemetry key
    /// </summary>
    /// <param name="eventArgs">Event argument object for this event type</param>
    public delegate void InstanceLevelTelemetryKeyChangeEventHandler(TelemetryKeyChangeEventArgs eventArgs);

    /// <summary>
    /// Event handler for the StartupLicenseIDUsed
    /// </summary>
    /// <param name="sender">Object that is sending the event</param>
    /// <param name="eventArgs">Event argument object for this event type</param>
    public delegate void StartupLicenseIDUsedTelemetryEventHandler(TelemetryLocation sender, StartupLicenseIDUsedTelemetryEventArgs eventArgs);

    #endregion

    #region Repository
    /// <summary>
    /// Event handler for the ServerRequestTelemetry
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void ServerRequestTelemetryEventHandler(TelemetryLocation sender, RequestEventTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for the SessionChangedTelemetry
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    public delegate void SessionChangedTelemetryEventHandler(TelemetryLocation sender, SessionChangedTelemetryEventArgs eventArgs);

    /// <summary>
    /// Event handler for server exception telemetry.
    /// </summary>
    public delegate void ServerExceptionTelemetryEventHandler(TelemetryLocation sender, ServerExceptionTelemetryEventArgs eventArgs);

    /// <summary>
    /// Internal; raised when an unexpected communication type is seen.
    /// </summary>
    internal delegate void CommunicationTypeUnexpectedTelemetryEventHandler(TelemetryLocation sender, CommunicationTypeUnexpectedTelemetryEventArgs eventArgs);

    #endregion

    #region Application-Level

    /// <summary>
    /// Event handler raised once the client type is known.
    /// </summary>
    public delegate void ClientTypeKnownTelemetryEventHandler(TelemetryLocation sender, ClientTypeTelemetryEventArgs eventArgs);

    #endregion

    #region PlatformTelemetry-Level

    /// <summary>
    /// Event handler for application-level telemetry events named by
    /// ApplicationLevelEventTelemetryName.
    /// </summary>
    public delegate void ApplicationLevelEventTelemetryEventHandler(TelemetryLocation sender, ApplicationLevelEventTelemetryEventArgs eventArgs);

    #endregion
}
