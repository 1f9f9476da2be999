/*
 * Starts the session manager Windows service with the given name. A null or empty name skips the
 * start. Any exception is stored as FailureException, and OnComplete runs once either way.
 */
using System;
using Ice.Lib.Properties;

namespace Ice.Lib.Actions
{
    public class StartSessionManagerAction : ActionBase
    {
        /// <summary>
        /// Name of Windows service associated with session manager
        /// </summary>
        private readonly string sessionManagerServiceName;

        /// <param name="sessionManagerServiceName">Name of Windows service associated with session manager</param>
        public StartSessionManagerAction(string sessionManagerServiceName)
        {
            this.sessionManagerServiceName = sessionManagerServiceName;
        }

        public override ProgressInformation Progress
        {
            get
            {
                // Fixed text with a zero-of-100 count, since the start gives no steps to report.
                return new ProgressInformation(
                    Resources.StartingSessionManager, 0, 100);
            }
        }

        protected override void InnerRun()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.sessionManagerServiceName))
                {
                    SessionManagerHelper.StartSessionManagerService(this.sessionManagerServiceName);
                }
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
            }
            this.OnComplete(EventArgs.Empty);
        }
    }
}
