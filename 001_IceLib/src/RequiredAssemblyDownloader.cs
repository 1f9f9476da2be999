/*
 * Makes sure a fixed set of assemblies exists in the running folder. Each missing file is copied
 * from the deployment's Client folder through a copy delegate supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ice.Lib
{
    public class RequiredAssemblyDownloader
    {
        private readonly Action<string, string> downloadFile;

        public RequiredAssemblyDownloader(Action<string, string> downloadFile)
        {
            this.downloadFile = downloadFile;
        }

        public static IEnumerable<string> RequiredAssemblies
        {
            get { return new[] {"Brironix.ServiceModel.dll", "ICSharpCode.SharpZipLib.dll"}; }
        }

        public void Download(string runningPath, string deploymentPath)
        {
            foreach (string requiredAssembly in RequiredAssemblies)
            {
                Download(runningPath, deploymentPath, requiredAssembly);
            }
        }

        private void Download(string runningPath, string deploymentPath, string fileName)
        {
            var localFile = Path.Combine(runningPath, fileName);
            // A file that already exists locally is never replaced, even if the server copy
            // differs.
            if (File.Exists(localFile))
            {
                return;
            }

            // For example, deploymentPath D:\deploy gives
            // D:\deploy\Client\ICSharpCode.SharpZipLib.dll. The delegate receives the source first
            // and the target second.
            var serverFile = Path.Combine(deploymentPath, "Client", fileName);

            downloadFile(serverFile, localFile);
        }
    }
}
