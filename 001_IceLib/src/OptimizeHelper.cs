/*
 * Decides which deployed files should go to the GAC or be NGen'd, performs or undoes that work,
 * and keeps a record of it so it can be reversed later. The constructor turns the four configured
 * include and exclude lists into wildcard collections, which ShouldGacFile and ShouldNGenFile
 * read. AddAssembly and RemoveAssembly call GacHelper and NGenHelper and keep the
 * OptimizedAssemblyCollection in step; that collection is loaded lazily from the XML file, and
 * SaveIfChanged writes it back. When optimization is disabled in the configuration or the process
 * is not an administrator, add and remove do nothing except set NeedsOptimize.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using Ice.Lib.Properties;
using Ice.Lib.Transfer;

namespace Ice.Lib
{
    public sealed class OptimizeHelper
    {
        private readonly Configuration configuration;
        private readonly WildcardFileCollection gacFileList;
        private readonly WildcardFileCollection ngenFileList;
        private readonly WildcardFileCollection noGacFileList;
        private readonly WildcardFileCollection noNGenFileList;
        private readonly string optimizedAssemblyFileName;
        /// <summary>
        /// Cached result of the administrator check; it is only valid once
        /// canOptimizeAlreadyDetermined is true.
        /// </summary>
        private bool canOptimize;
        private bool canOptimizeAlreadyDetermined;
        private bool needsOptimize;
        private OptimizedAssemblyCollection optimizedAssemblies;

        public OptimizeHelper(string optimizedAssemblyFileName, Configuration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            this.optimizedAssemblyFileName = optimizedAssemblyFileName;
            this.configuration = configuration;

            gacFileList = new WildcardFileCollection(this.configuration.GacFileList);
            ngenFileList = new WildcardFileCollection(this.configuration.NGenFileList);
            noGacFileList = new WildcardFileCollection(this.configuration.NoGacFileList);
            noNGenFileList = new WildcardFileCollection(this.configuration.NoNGenFileList);
        }

        /// <summary>
        /// The getter checks the Windows Administrator role once and then caches the answer. The
        /// setter overrides that answer and stops the check from ever running.
        /// </summary>
        public bool CanOptimize
        {
            get
            {
                if (!canOptimizeAlreadyDetermined)
                {
                    WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                    canOptimize = principal.IsInRole(WindowsBuiltInRole.Administrator);
                    canOptimizeAlreadyDetermined = true;
                }

                return canOptimize;
            }
            set
            {
                canOptimize = value;
                canOptimizeAlreadyDetermined = true;
            }
        }

        /// <summary>
        /// Set to true whenever an add or remove is skipped for lack of permission or
        /// configuration. Nothing in this class sets it back to false.
        /// </summary>
        public bool NeedsOptimize
        {
            get { return needsOptimize; }
        }

        /// <summary>
        /// Loaded on first access. A missing record file gives an empty collection, so the first
        /// save creates the file.
        /// </summary>
        public OptimizedAssemblyCollection OptimizedAssemblies
        {
            get
            {
                if (optimizedAssemblies == null)
                {
                    if (File.Exists(optimizedAssemblyFileName))
                    {
                        optimizedAssemblies = new OptimizedAssemblyCollection(
                            optimizedAssemblyFileName);
                    }
                    else
                    {
                        optimizedAssemblies = new OptimizedAssemblyCollection();
                    }
                }

                return optimizedAssemblies;
            }
        }

        /// <summary>
        /// Every exception is swallowed, so a missing or unreadable file also gives null, not just
        /// an unmanaged one.
        /// </summary>
        public static AssemblyName GetAssemblyName(string fileName)
        {
            //Get the assembly name.  For non-managed assemblies this will return null.
            try
            {
                return AssemblyName.GetAssemblyName(fileName);
            }
            catch
            {
            }
            return null;
        }

        public void AddAssembly(string fileName, bool nativeGenerateAssembly, bool gacAssembly)
        {
            // The permission check comes before the file is even read, so a skipped call leaves
            // both the record and the caches untouched.
            if (!configuration.OptimizeAssemblies || !CanOptimize)
            {
                needsOptimize = true;
                return;
            }

            DateTime startTime = DateTime.UtcNow;

            // The full path is stored so that a later removal by file name still works whatever
            // the current directory is.
            fileName = Path.GetFullPath(fileName);
            AssemblyName an = GetAssemblyName(fileName);
            // A file that is not a managed assembly is ignored quietly, and NeedsOptimize is not
            // set.
            if (an == null)
                return;

            // Any existing entry with the same simple name is undone and removed first, because
            // SortedList.Add throws on a duplicate key. This also clears the GAC and native cache
            // work of an older version.
            OptimizedAssemblyInformation oldInfo = OptimizedAssemblies[an.Name];
            if (oldInfo != null)
                RemoveAssembly(oldInfo);

            bool inGac = false;
            if (gacAssembly)
            {
                // If the assembly doesn't have a public token it can't be put in the GAC
                byte[] publicKeyToken = an.GetPublicKeyToken();
                if (publicKeyToken != null && publicKeyToken.Length > 0)
                {
                    GacHelper.AddAssembly(fileName);
                    inGac = true;
                }
            }

            bool inNativeCache = false;
            if (nativeGenerateAssembly)
            {
                NGenHelper.AddAssembly(fileName, true);
                inNativeCache = true;
            }

            // The record stores only what actually happened. For example, asking for the GAC with
            // an unsigned assembly stores InGac false, so a later removal won't try to take it out
            // of the GAC.
            OptimizedAssemblyInformation info =
                new OptimizedAssemblyInformation(
                    an.FullName,
                    fileName,
                    inGac,
                    inNativeCache);
            // This marks the collection as changed, but nothing is written to disk until
            // SaveIfChanged runs.
            OptimizedAssemblies.Add(info);

            if (TraceProvider.DeployLogSwitch.TraceVerbose)
            {
                TimeSpan optimizeTime = DateTime.UtcNow - startTime;
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "Optimized assembly '{0}' in {1} seconds.",
                        an.FullName,
                        optimizeTime.TotalSeconds));
            }
        }

        /// <summary>
        /// A null argument throws before the permission check. After that check, the GAC removal
        /// uses the stored full name, and the NGen removal uses the stored file name and then the
        /// full name.
        /// </summary>
        public void RemoveAssembly(OptimizedAssemblyInformation assemblyInfo)
        {
            if (assemblyInfo == null)
                throw new System.ArgumentNullException("assemblyInfo");

            if (!configuration.OptimizeAssemblies || !CanOptimize)
            {
                needsOptimize = true;
                return;
            }

            DateTime startTime = DateTime.UtcNow;

            if (assemblyInfo.InGac)
                GacHelper.RemoveAssembly(new AssemblyName(assemblyInfo.AssemblyName));

            if (assemblyInfo.InNativeCache)
            {
                // Try deleting based off file name and then full name, resulting in deleting
                // based off name.
                if (!string.IsNullOrEmpty(assemblyInfo.FileName))
                    NGenHelper.RemoveAssembly(assemblyInfo.FileName);

                // This is here in case the assembly name differs from the file name.
                NGenHelper.RemoveAssemblyByFullName(assemblyInfo.AssemblyName);
            }

            // This is reached only after the GAC and NGen calls return. If one of them throws, the
            // record keeps the entry.
            OptimizedAssemblies.Remove(assemblyInfo);

            if (TraceProvider.DeployLogSwitch.TraceVerbose)
            {
                TimeSpan unoptimizeTime = DateTime.UtcNow - startTime;
                Trace.WriteLine(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "Unoptimized assembly '{0}' in {1} seconds.",
                        assemblyInfo.AssemblyName,
                        unoptimizeTime.TotalSeconds),
                    "Optimize");
            }
        }

        /// <summary>
        /// The lookup uses the simple name only. A file holding Foo 2.0 therefore removes a
        /// recorded Foo 1.0 along with its GAC and native cache entries.
        /// </summary>
        public void RemoveAssembly(string fileName)
        {
            AssemblyName an = GetAssemblyName(fileName);
            if (an == null)
                return;

            OptimizedAssemblyInformation oldInfo = OptimizedAssemblies[an.Name];
            if (oldInfo != null)
                this.RemoveAssembly(oldInfo);
        }

        public void SaveIfChanged()
        {
            // Checking the field rather than the property avoids loading the record file just to
            // find that nothing changed.
            if (optimizedAssemblies != null && OptimizedAssemblies.Changed)
            {
                OptimizedAssemblies.Save(optimizedAssemblyFileName);
            }
        }

        /// <summary>
        /// The rules are checked in this order. A file with a non-empty Path is never added to the
        /// GAC, the exclusion list beats everything else, and then the size rule applies. For
        /// example, with GacIfLargerThan 100000, a 250000-byte file that is not excluded returns
        /// true, while a 50000-byte file depends on the include list.
        /// </summary>
        public bool ShouldGacFile(TransferFileInformation transferInfo)
        {
            if (transferInfo == null)
                throw new System.ArgumentNullException("transferInfo");

            if (!string.IsNullOrEmpty(transferInfo.Path))
            {
                return false;
            }

            if (noGacFileList.IsFileInList(transferInfo.Name))
            {
                return false;
            }

            // A threshold of zero or less turns the size rule off. The length must be strictly
            // greater, so a file exactly at the threshold falls through to the include list.
            if ((configuration.GacIfLargerThan > 0) && (transferInfo.Length > configuration.GacIfLargerThan))
            {
                return true;
            }

            return gacFileList.IsFileInList(transferInfo.Name);
        }

        /// <summary>
        /// This follows the same order and rules as ShouldGacFile, but uses the NGen lists and
        /// NGenIfLargerThan. A null Path and an empty Path are both treated as no path.
        /// </summary>
        public bool ShouldNGenFile(TransferFileInformation transferInfo)
        {
            if (transferInfo == null)
                throw new ArgumentNullException("transferInfo");

            if ((transferInfo.Path != null) && (transferInfo.Path.Length > 0))
            {
                return false;
            }

            if (noNGenFileList.IsFileInList(transferInfo.Name))
            {
                return false;
            }

            if ((configuration.NGenIfLargerThan > 0) && (transferInfo.Length > configuration.NGenIfLargerThan))
            {
                return true;
            }

            return ngenFileList.IsFileInList(transferInfo.Name);
        }
    }
}
