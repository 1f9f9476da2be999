using System;
using System.IO;
using Ice.Lib.Properties;

namespace Ice.Lib.Actions
{
    public class StopSessionManagerAction : ActionBase
    {
        //Uri for connecting to an existing Session Manager host for client auto-updates
        private readonly string sessionManagerUri;

        /// <summary>
        /// Delegate through which the caller stores the Windows service name
        /// </summary>
        private readonly Action<string> setSessionManagerServiceName;

        /// <summary>
        ///  The constructor for calling the SessionManager client
        /// </summary>
        public StopSessionManagerAction(string sessionManagerUri, Action<string> setSessionManagerServiceName)
        {
            this.sessionManagerUri = sessionManagerUri;
            this.setSessionManagerServiceName = setSessionManagerServiceName;
        }

        public override ProgressInformation Progress
        {
            get
            {
                return new ProgressInformation(
                    Resources.StoppingSessionManager, 0, 100);
            }
        }

        /// <summary>
        /// Runs only when a URI is set and SessionManagerClient.dll is in the current directory.
        /// The returned service name is passed back so that StartSessionManagerAction can restart
        /// the same service later.
        /// </summary>
        protected override void InnerRun()
        {
            try
            {
                if (!string.IsNullOrEmpty(this.sessionManagerUri) && File.Exists(
                    "SessionManagerClient.dll"))
                {
                    string sessionManagerServiceName = SessionManagerHelper.StopSessionManagerIfNecessary(
                        this.sessionManagerUri);

                    // Let the caller store the Windows service name
                    this.setSessionManagerServiceName(sessionManagerServiceName);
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
