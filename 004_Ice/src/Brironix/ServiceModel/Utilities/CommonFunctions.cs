using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Brironix.ServiceModel.Utilities
{
    /// <summary>
    /// Works out whether the process runs inside a hosted web application. Other code uses this to
    /// decide where the bin and base directories are.
    /// </summary>
    public class CommonFunctions
    {
        /// <summary>
        /// The check is worked out lazily and at most once per Lazy instance. SetIsServerProcess
        /// replaces the Lazy so that a set value wins over the check.
        /// </summary>
        private static Lazy<bool> _isHosted = new Lazy<bool>(DetermineIfServerProcess);

        /// <summary>
        /// Overrides the value as to whether the program is a server process or not.
        /// </summary>
        /// <param name="value">True = is server process, false = not a server process.</param>
        internal static void SetIsServerProcess(bool value) => _isHosted = new Lazy<bool>(() => value);

        /// <summary>
        ///  Checks if AppDomain is a hosted web.config environment with a Bin directory and Brironix.System assemblies loaded
        /// </summary>
        /// <returns>True if a hosted environment otherwise False</returns>
        private static bool DetermineIfServerProcess()
        {
            //Check for 'web.config' and 'bin' directory at sub level; if not found return false immediately
            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "web.config")) || 
                !Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Bin")))
                return false;
            else if (!IsHostedEnvironment())
                return false;

            // Having the web files and ASP.NET hosting is not enough. An Brironix.System assembly
            // must also already be loaded at the time of the first check.
            return AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName.StartsWith("Brironix.System", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Check, dynamically, if the current environment is a hosted environment
        /// </summary>
        /// <returns>True if a hosted environment otherwise False</returns>
        internal static bool IsHostedEnvironment()
        {
            // System.Web is read through reflection so that this library needs no reference to it.
            // Any failure along the way counts as not hosted, and the exception is not passed on.
            try
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWith("System.Web")))
                {
                    var hostingEnv = asm.GetType("System.Web.Hosting.HostingEnvironment");
                    if (hostingEnv != null)
                    {
                        var isHosted = hostingEnv.GetProperty("IsHosted", BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static);
                        if (isHosted != null)
                        {
                            var  hosting = isHosted.GetValue(null, null);
                            // Only a boolean IsHosted decides the result. If no loaded System.Web
                            // assembly exposes it, the method returns false.
                            if (hosting is bool)
                                return (bool)hosting;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the AppDomain's BaseDirectory if the environment is determined to be a "Hosted" environment. Otherwise Empty string.
        /// </summary>
        /// <returns>AppDomain's BaseDirectory if the environment is determined to be a "Hosted" environment. Otherwise Empty string.</returns>
        public static string GetHostedBaseDirectory() => IsHostedEnvironment() ? AppDomain.CurrentDomain.BaseDirectory : string.Empty;
    }
}
