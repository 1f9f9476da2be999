/*
 * Controls the session manager service from the updater. StartSessionManagerService launches "net
 * start" for a named service. StopSessionManagerIfNecessary loads SessionManagerClient.dll inside
 * a temporary AppDomain rooted at WorkingPath and works entirely through reflection. There it
 * closes the session manager only if that manager's install directory matches this working path.
 * It returns the service name so the caller can restart the same service afterwards with
 * StartSessionManagerService.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

namespace Ice.Lib
{
    public class SessionManagerHelper : MarshalByRefObject
    {
        public static void StartSessionManagerService(string sessionManagerServiceName)
        {
            try
            {
                // Double quotes are removed so the name stays a single quoted argument. A null
                // name becomes an empty one.
                string safeServiceName = (sessionManagerServiceName ?? string.Empty).Replace("\"", string.Empty);
                var psi = new ProcessStartInfo("net", "start \"" + safeServiceName + "\"")
                          {CreateNoWindow = true, UseShellExecute = false};
                // The process is started without waiting for it to finish. Any exception while
                // starting it is only traced.
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        public static string StopSessionManagerIfNecessary(string sessionManagerUri)
        {
            AppDomainSetup domaninSetup = new AppDomainSetup();
            domaninSetup.ApplicationBase = Program.WorkingPath;

            // The temporary domain lets SessionManagerClient.dll be loaded and then dropped again
            // when the domain is unloaded in the finally block.
            AppDomain stopSessionManagerDomain = AppDomain.CreateDomain(
                "StopSessionManager",
                AppDomain.CurrentDomain.Evidence,
                domaninSetup);

            // Because the class derives from MarshalByRefObject, this returns a proxy. The sponsor
            // keeps the remote object's lease alive during the call.
            var helper = (SessionManagerHelper) stopSessionManagerDomain.CreateInstanceFromAndUnwrap(
                typeof (SessionManagerHelper).Assembly.Location,
                typeof (SessionManagerHelper).FullName);
            ClientSponsor sponsor = new ClientSponsor();
            sponsor.Register(helper);
            try
            {
                return helper.InnerStopSessionManagerIfNecessary(sessionManagerUri, Program.WorkingPath);
            }
            finally
            {
                sponsor.Unregister(helper);
                AppDomain.Unload(stopSessionManagerDomain);
            }
        }

        private string InnerStopSessionManagerIfNecessary(string sessionManagerUri, string workingPath)
        {
            if (sessionManagerUri == null)
            {
                return null;
            }

            string serviceName = null;
            try
            {
                // The relative file name is resolved against the current directory, which Main
                // sets to WorkingPath.
                Assembly sessionManagerClientAssembly = Assembly.LoadFrom("SessionManagerClient.dll");
                Type remotingManagerType = sessionManagerClientAssembly.GetType(
                    "Ice.Lib.SessionManagerClient.RemotingManager");

                remotingManagerType.GetProperty("SessionManagerUri", BindingFlags.Static | BindingFlags.Public).
                    SetValue(null, new Uri(sessionManagerUri), null);

                object sessionManager = remotingManagerType.GetMethod(
                    "GetSessionManager", BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] {false});
                if (sessionManager == null)
                {
                    return null;
                }

                Type sessionManagerType = sessionManagerClientAssembly.GetType(
                    "Ice.Lib.SessionManagerClient.ISessionManager");
                // A manager installed in a different directory, compared case-insensitively, is
                // left running, and null is returned.
                if (!(String.Equals(
                    (string)
                    sessionManagerType.GetProperty(
                        "InstallDirectory",
                        BindingFlags.Instance | BindingFlags.Public).GetValue(sessionManager, null),
                    workingPath, StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }

                // The service name is read before Close is called. If Close then throws, the error
                // is traced and the name is still returned.
                serviceName = (string)sessionManagerType.GetProperty(
                    "ServiceName", BindingFlags.Instance | BindingFlags.Public).GetValue(sessionManager, null);
                sessionManagerType.GetMethod(
                    "Close", BindingFlags.Instance | BindingFlags.Public).Invoke(sessionManager, null);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }

            return serviceName;
        }
    }
}
