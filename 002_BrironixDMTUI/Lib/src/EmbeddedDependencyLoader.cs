/*
 * Adds, at most once per process, an AssemblyResolve handler. When a load fails, the handler first
 * offers an already loaded assembly with the same simple name, then an embedded .dll resource of
 * the entry assembly, loaded from its bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Loads the libraries the program carries as embedded resources ("[name].dll" in the
    /// entry assembly) when the runtime cannot find them beside the program.
    /// </summary>
    public class EmbeddedDependencyLoader
    {
        private static bool hooked;
        private static readonly object hookLock = new object();

        /// <summary>
        /// Hooks assembly resolution once per process.
        /// </summary>
        public void LoadResources()
        {
            lock (hookLock)
            {
                // The lock and the flag stop repeated calls from adding the handler twice.
                if (hooked)
                {
                    return;
                }

                AppDomain.CurrentDomain.AssemblyResolve += ResolveEmbeddedAssembly;
                hooked = true;
            }
        }

        private static Assembly ResolveEmbeddedAssembly(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;

            // Matching on the simple name ignores version, so any loaded copy is reused instead of
            // loading a second one.
            Assembly loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null)
            {
                return loaded;
            }

            // The entry assembly is null when managed code is hosted by unmanaged code, hence the
            // fallback.
            Assembly host = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            string resourceName = host.GetManifestResourceNames()
                .FirstOrDefault(r => r.EndsWith(name + ".dll", StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
            {
                // Returning null lets the runtime report its normal load failure.
                return null;
            }

            using (Stream stream = host.GetManifestResourceStream(resourceName))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return Assembly.Load(memory.ToArray());
            }
        }
    }
}
