/*
 * Downloads the four auto-update core files from the deployment's Client folder into a new
 * GUID-named temporary directory, using a copy delegate the caller supplies. Components are
 * fetched in array order. The first failure stops the run, shows a message through the callback,
 * deletes the directory together with any files already copied, and makes Download return null. On
 * success the caller receives the directory.
 */
using System;
using System.IO;
using Ice.Lib.Properties;
using Ice.Lib.Utilities;

namespace Ice.Lib
{
   internal class DownloadAutoUpdateComponents
   {
      /// <summary>
      /// Returns false on failure. The exception it outputs may be null, and the message then
      /// carries no details.
      /// </summary>
      public delegate bool TryCopyStreamDelegate(Uri fromUri, string toFileName, out Exception exception);
      private readonly Action<string> showMessage;
      private readonly TryCopyStreamDelegate tryCopyStream;
      private static readonly string[] coreComponents =
         {
            "AutoUpdate.exe",
            "ICSharpCode.SharpZipLib.dll",
            "Ice.Lib.Deployment.dll",
            "Brironix.ServiceModel.dll"
         };

      public DownloadAutoUpdateComponents(TryCopyStreamDelegate tryCopyStream, Action<string> showMessage)
      {
         this.tryCopyStream = tryCopyStream;
         this.showMessage = showMessage;
      }

      public DirectoryInfo Download(string deploymentUri)
      {
         DirectoryInfo directory = CreateTemporaryDirectory();
         if (DownloadAllComponents(deploymentUri, directory))
         {
            return directory;
         }

         directory.Delete(true);
         return null;
      }

      private static DirectoryInfo CreateTemporaryDirectory()
      {
         var directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
         directory.Create();
         return directory;
      }

      private bool DownloadAllComponents(string deploymentUri, DirectoryInfo directory)
      {
         foreach (var coreComponent in coreComponents)
         {
            if (!Download(deploymentUri, directory, coreComponent))
            {
               return false;
            }
         }

         return true;
      }

      private bool Download(string deploymentUri, DirectoryInfo directory, string coreComponent)
      {
         // For example, AutoUpdate.exe is read from Client/AutoUpdate.exe under the deployment URI
         // and saved under the same name in the temporary directory.
         Uri sourceUri = StreamHelperBase.BuildUri(deploymentUri, "Client/" + coreComponent);
         string destFileName = Path.Combine(directory.FullName, coreComponent);
         Exception exception;
         if (!tryCopyStream(sourceUri, destFileName, out exception))
         {
            string message = string.Format(Properties.Resources.CouldNotFindAutoUpdateComponent, coreComponent);
            if (exception != null)
            {
               // When an exception is present, its full text follows a blank line after the
               // resource message.
               message = message + Environment.NewLine + Environment.NewLine + exception.ToString();
            }

            showMessage(message);
            return false;
         }

         return true;
      }
   }
}
