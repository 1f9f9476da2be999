using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using Ice.Lib.Properties;
using Ice.Lib.Utilities;
using IOPath = System.IO.Path;

namespace Ice.Lib
{
   /// <summary>
   /// This class contains properties and methods to check access/rights to elevated
   /// and non-elevated modes.
   /// </summary>
   internal class AutoUpdateVerifier
   {
      /// <summary>
      /// Any single one of these rights in a matching ACL rule counts, because
      /// ValidateDirAccessRights tests for overlap with this mask, not for the full set.
      /// </summary>
      private const FileSystemRights combinedAccessRightsCheck =
         FileSystemRights.ReadData |                 //The right to open and copy files or folders.
         FileSystemRights.WriteData |                //The right to create or modify files and folders.
         FileSystemRights.AppendData |               //The right to append data to the end of a file.
         FileSystemRights.ReadExtendedAttributes |   //The right to open and copy extended file properties.
         FileSystemRights.WriteExtendedAttributes |  //The right to modify extended file properties.
         FileSystemRights.ExecuteFile |              //The right to run an application file.
         FileSystemRights.DeleteSubdirectoriesAndFiles |//The right to delete subfolders and files.
         FileSystemRights.ReadAttributes |           //The right to open and copy file system attributes.            
         FileSystemRights.WriteAttributes |           //The right to modify file attributes.
         FileSystemRights.Delete |                    //The right to delete the file system.           
         FileSystemRights.ReadPermissions            //The right to open and copy file or folder permissions.
   ;
      private static string _LogFileName = string.Empty;
      /// <summary>
      /// Cached for the process, so the yyyyMMdd part is fixed at first use; a run that crosses
      /// midnight keeps writing to the earlier day's file.
      /// </summary>
      private static string LogFileName
      {
         get
         {
            if (string.IsNullOrEmpty(_LogFileName))
               _LogFileName = IOPath.Combine(Environment.GetEnvironmentVariable("TEMP"), "LormevexUpdate_" + DateTime.Today.ToString("yyyyMMdd") + ".txt");
            return _LogFileName;
         }
      }

      private static bool _PreAutoUpdateLogEnabled;

      /// <summary>
      /// Writes only when PreAutoUpdateLog is exactly "Enabled" (case-sensitive); every I/O error
      /// is swallowed.
      /// </summary>
      private static Action<string> WriteAutoUpdateLog = log =>
      {
         try
         {
            if (_PreAutoUpdateLogEnabled)
               File.AppendAllText(LogFileName, log + Environment.NewLine);
         }
         catch
         {
            // logging must never stop the update
         }
      };

      static AutoUpdateVerifier()
      {
         try
         {
            _PreAutoUpdateLogEnabled = string.Equals(ConfigurationManager.AppSettings["PreAutoUpdateLog"], "Enabled");
         }
         catch
         {
            // logging stays disabled when the setting cannot be read
         }
      }

      private static string _company = string.Empty;
      /// <summary>
      /// Only a non-empty result is cached, so an assembly without AssemblyCompanyAttribute repeats
      /// the reflection lookup on every call.
      /// </summary>
      private static string Company
      {
         get
         {
            if (string.IsNullOrEmpty(_company))
            {
               var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
               _company = string.Empty;
               if (attributes.Length > 0)
                  _company = ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
            return _company;
         }
      }

      private static string DefaultSettingsRoot
      {
         get { return IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brironix"); }
      }

      private static string _SettingsPath = string.Empty;
      /// <summary>
      /// A non-empty AlternateCacheFolder takes precedence; otherwise the path is
      /// CommonApplicationData\&lt;Company&gt;\&lt;session directory name&gt;.
      /// </summary>
      private static string SettingsPath
      {
         get
         {
            if (string.IsNullOrEmpty(_SettingsPath))
            {
               _SettingsPath = Brironix.ServerConfiguration.AlternateCacheFolder;
               if (string.IsNullOrEmpty(_SettingsPath))
                  _SettingsPath = IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Company, GetSessionSpecificDirectoryName());
            }
            return _SettingsPath;
         }
      }

      /// <summary>
      /// This method will check whether the calling method and all underlying methods will be
      /// running as an elevated mode or non-elevated mode.
      /// The method is called after resolving the App Server URL
      /// (Server Config or from file).
      /// <see cref="Brironix"/>
      /// </summary>
      /// <returns><c>true</c> if [is admin access needed].</returns>
      internal static bool IsAdminAccessNeeded()
      {
         WriteAutoUpdateLog("Checking for admin access requirement");
         bool runningAsAdmin = false;

         bool editingAccessNeeded = ValidateDirAccessRights(Brironix.InstallPathDirectory, combinedAccessRightsCheck);
         if (!editingAccessNeeded)
         {
            runningAsAdmin = true;
            RtlAwareMessageBox.Show(Properties.Resources.NeedElevatedPrivilages + "\r\n\r\n" + Brironix.InstallPathDirectory,
                Properties.Resources.LaunchInfo, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
         }

         WriteAutoUpdateLog("\r\nAutoUpdate is running under " + ((runningAsAdmin) ? "as Admin." : "current user."));

         return runningAsAdmin;
      }

      /// <summary>
      /// Probes modify rights by copying the file to a timestamped name, deleting the original and
      /// renaming the copy back. Any exception along the way counts as not deletable.
      /// </summary>
      private static bool IsFileDeletable(string file)
      {
         bool isFileDeletable = true;

         try
         {
            string suffix = DateTime.Now.ToString("yyyyMMddHHmmss");
            // For example, "App.dll" at 14:05:09 becomes "App_<yyyyMMdd>140509.dll" in the same
            // folder.
            string outputFileName = IOPath.GetFileNameWithoutExtension(file) + "_" + suffix + IOPath.GetExtension(file);
            string outputFile = IOPath.Combine(IOPath.GetDirectoryName(file), outputFileName);

            File.Copy(file, outputFile);      //Backup - Create a copy of the file
            IOHelper.DeleteFile(file);        //Delete the file
            File.Move(outputFile, file);      //Restore - Rename it back to original 
         }
         catch (Exception e)
         {
            WriteAutoUpdateLog("\n\t\t" + e.Message);
            isFileDeletable = false;
         }

         WriteAutoUpdateLog("\n\t\t" + IOPath.GetFileName(file) + (isFileDeletable ? " can be Modified" : " ***cannot be Modified"));
         return isFileDeletable;
      }

      /// <summary>
      /// Checking write access on files that directly exist in a given directory. 
      /// If no write access is found on an existing file, returns as false.
      /// </summary>
      /// <param name="path">Directory path.</param>
      /// <returns>true if user has write access on all files inside a given directory.</returns>
      private static bool CheckFileModifyAccessOnDir(string path)
      {
         bool isModifyAccess = true;

         try
         {
            List<string> filesToCheck = new List<string>();

            //before accessing the directory, check to see if the current directory is the install directory.
            //If so, we are skipping over the AutoUpdate application assemblies as they will definitely deny any 
            //permission to modify their access. 
            if (path.Equals(Brironix.InstallPathDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
               // Files whose base name matches a referenced assembly are skipped, along with the
               // launcher and its config, since probing them would fail while they are in use.
               var asmNames = Assembly.GetExecutingAssembly().GetReferencedAssemblies().Select(asm => asm.Name);

               foreach (string file in System.IO.Directory.EnumerateFiles(path))
               {
                  // *.dll/*.exe files are loaded into the memory if the file is accessed in this process instance.
                  // So, keeping this code and skipping over Application assemblies like Ice.Lib.Deployment 
                  // and Brironix.ServiceModel.
                  string fileName = IOPath.GetFileNameWithoutExtension(file);
                  if (asmNames.Any(assemblyName => assemblyName.Equals(fileName, StringComparison.OrdinalIgnoreCase)))
                     continue;

                  if (IOPath.GetFileName(file).Equals("Brironix.exe", StringComparison.OrdinalIgnoreCase))
                     continue;

                  if (IOPath.GetFileName(file).Equals("Brironix.exe.config", StringComparison.OrdinalIgnoreCase))
                     continue;

                  filesToCheck.Add(file);
                  if (filesToCheck.Count >= 50)
                     break;
               }
            }
            else
               filesToCheck.AddRange(Directory.GetFiles(path));

            foreach (string file in filesToCheck)
            {
               // Stops at the first file that cannot be modified.
               isModifyAccess = IsFileDeletable(file);
               if (!isModifyAccess)
                  break;
            }
         }
         catch (Exception e)
         {
            WriteAutoUpdateLog("\n\t\t" + e.Message);
            isModifyAccess = false;
         }

         return isModifyAccess;
      }

      /// <summary>
      /// Using the user's access rights, validate those agsint the 
      /// files and folders that are in a given path.
      /// </summary>
      /// <param name="path">The path to check the access rights.</param>
      /// <param name="accessRights">Queried access type.</param>
      /// <returns>True if the user has any of the check mode for access on the path.</returns>
      private static bool ValidateDirAccessRights(
         string path,
         FileSystemRights accessRights)
      {
         bool hasAccessRights = false;
         try
         {
            WriteAutoUpdateLog("\r\nFolder: " + path + " (Checking modify rights)");
            DirectoryInfo pathInfo = new DirectoryInfo(path);
            if (pathInfo.Exists == false)
            {
               WriteAutoUpdateLog("\r\nFolder: " + path + " does not exist");
               return hasAccessRights;
            }

            var accessRules = pathInfo.GetAccessControl().GetAccessRules(true, true, typeof(NTAccount));
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

            // Only rules that overlap the requested rights and name an identity the current user
            // belongs to are counted. A Deny rule ends the scan with false even if an Allow rule
            // matched before it.
            foreach (FileSystemAccessRule rule in accessRules.OfType<FileSystemAccessRule>())
            {
               if (((rule.FileSystemRights & accessRights) > 0))
               {
                  if (principal.IsInRole(rule.IdentityReference.Value))
                  {
                     if (rule.AccessControlType == AccessControlType.Deny)
                     {
                        hasAccessRights = false;
                        break;
                     }

                     hasAccessRights = true;
                  }
               }
            }

            if (!hasAccessRights)
            {
               WriteAutoUpdateLog("\n\tFolder '" + pathInfo.Name + "' (*** User DOES NOT have Modify Permission).");
               return hasAccessRights;
            }

            WriteAutoUpdateLog("\n\tFolder '" + pathInfo.Name + "' (User has MODIFY Permissions). Now checking permssion on subfolder.");

            // The install folder, the settings folder and the default settings root are never
            // renamed; every other folder must survive a move away and back.
            if (!path.Equals(Brironix.InstallPathDirectory, StringComparison.CurrentCultureIgnoreCase) &&
                !path.Equals(SettingsPath, StringComparison.CurrentCultureIgnoreCase) &&
                !path.Equals(DefaultSettingsRoot, StringComparison.CurrentCultureIgnoreCase))
            {
               try
               {
                  string checker = path + DateTime.Now.ToString("yyyyMMddmmss");
                  Directory.Move(path, checker);
                  Directory.Move(checker, path);
               }
               catch
               {
                  WriteAutoUpdateLog("\n\t*** Folder '" + pathInfo.Name + "' is NOT deletable.");
                  hasAccessRights = false;
               }
            }

            // File probes run only after the folder-level checks pass.
            if (hasAccessRights)
               hasAccessRights = CheckFileModifyAccessOnDir(path);
         }
         catch (Exception e)
         {
            WriteAutoUpdateLog("\n\t" + e.Message);
            return false;
         }
         return hasAccessRights;
      }

      /// <summary>
      /// With full reclusive capability available, check the specific user 
      /// access on the folders and files are with a given path.
      /// </summary>
      /// <param name="path">File system paths to check for given access rights.</param>
      /// <param name="accessRights">Queried access type.</param>
      /// <param name="includeSubFolders">true to check for user access on 
      /// files and folders along with it's sub-folders.</param>
      /// <returns>true if the user has the access rights on the path and, when requested, on all sub-folders.</returns>
#pragma warning disable S2275
      private static bool ValidateDirAccessRights(
         string path,
         FileSystemRights accessRights,
         bool includeSubFolders)
      {
         bool hasAccessRights = true;
         if (!ValidateDirAccessRights(path, accessRights))
            hasAccessRights = false;
         else if (includeSubFolders)
         {
            try
            {
               foreach (string folder in Directory.EnumerateDirectories(path))
               {
                  hasAccessRights = ValidateDirAccessRights(folder, accessRights, includeSubFolders);
                  if (hasAccessRights == false)
                     break;
               }
            }
            catch
            {
               hasAccessRights = false;
            }
         }
         return hasAccessRights;
      }
#pragma warning restore S2275
      private static string GetSessionSpecificDirectoryName()
      {
         var value = Brironix.ServerConfiguration.ProductId;

         if (Uri.TryCreate(Brironix.ServerConfiguration.AppServerUrl, UriKind.Absolute, out Uri Url))
            value = Url.Host + "-" + Url.Port.ToString(System.Globalization.CultureInfo.InvariantCulture);

         // Scrub path forbidden characters from the session GUID
         foreach (char returnValue in Path.GetInvalidPathChars())
            value = value.Replace(returnValue, '-');

         return value;
      }
   }
}
