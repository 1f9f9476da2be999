/*
 * Holds fixed GUID identifiers for feature flags as static read-only fields. Each GUID is parsed
 * from its text once, when the class is first used. The class has no behavior of its own; callers
 * pass or compare these values wherever the flags are checked, so changing a value gives that flag
 * a different identifier.
 */
using System;

namespace Ice.FeatureFlag
{
    /// <summary>
    /// When we had FF show up the GUIDs are defined here.
    /// </summary>
    public class FeatureFlags
    {
        public static readonly Guid InAppNotifications = new Guid("79479C59-021B-40C4-A8D3-2F859FD8CD6B");
        public static readonly Guid CdcConfigureDeleteProcessedLogs = new Guid("380B0652-1C47-477F-B25F-C4937EB44185");
        public static readonly Guid EnableReportTaskRetry = new Guid("2B53219E-16E6-49ED-9195-66449046371F");
        public static readonly Guid EnforeceProcessCallingRules = new Guid("056D0F09-7058-4FED-A7D9-5B969D57FE6D");
        public static readonly Guid IdentityProvider = new Guid("8FA3AF1A-89B8-4978-8812-7245A02ACFF2");
        public static readonly Guid KineticUI = new Guid("1E17815F-1381-4D9E-B1BA-E57FC86625EE");
        public static readonly Guid ApiV2 = new Guid("4A9BF629-F65E-415C-BF18-8C10683C56DF");
        public static readonly Guid KineticAppPreview = new Guid("3B5B307E-88C2-4DD0-B861-17912D0D4E28");
        public static readonly Guid CascadeDeletionTriggerBypass = new Guid("99A90362-EB61-4A16-97AB-F1E54FFB791F");
    }
}
