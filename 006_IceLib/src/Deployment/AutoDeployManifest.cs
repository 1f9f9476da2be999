using Ice.Lib.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// Provides management of the state of the auto-deployed PSA and Customer files.
    /// </summary>
    public sealed class AutoDeployManifest : IDisposable
    {
        private readonly string customizationName;
        private readonly string deploymentPath;
        private readonly string manifestFileName;

        private bool changed;
        private bool coreManifestHasBeenDeployed;
        private IDictionary<string, AutoDeployAssemblyState> deployedAssemblies;
        private IDictionary<string, AutoDeployFileState> deployedFiles;
        /// <summary>
        /// DateTime.MinValue means the file has not been read since construction or the last
        /// CancelUpdate.
        /// </summary>
        private DateTime lastManifestWriteTimeUtc = DateTime.MinValue;
        private FileStream writeStream;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoDeployManifest" /> class.
        /// </summary>
        /// <param name="deploymentPath">The deployment directory folder path.</param>
        /// <param name="customizationName">The customization name, or <see langword="null" /> if this is the base customization.</param>
        /// <exception cref="System.ArgumentException"><paramref name="customizationName" /> is an empty string.
        /// <para>-or-</para>
        /// <paramref name="deploymentPath" /> is an empty string.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="deploymentPath" /> is <see langword="null" />.</exception>
        public AutoDeployManifest(string deploymentPath, string customizationName = null)
        {
            if (deploymentPath == null)
                throw new ArgumentNullException(nameof(deploymentPath));
            if (deploymentPath.Trim().Length == 0)
                throw new ArgumentException(message: "Value cannot be an empty string.", paramName: nameof(deploymentPath));
            this.deploymentPath = deploymentPath;
            // Null means the base customization; a whitespace-only name is rejected like an empty
            // string.
            if (customizationName != null && customizationName.Trim().Length == 0)
                throw new ArgumentException(message: "Value cannot be an empty string.", paramName: nameof(customizationName));
            this.customizationName = customizationName;
            // For example, C:\Client with customization Sales gives
            // C:\Client\AutoDeployManifest_Sales.xml, and a null customization gives
            // C:\Client\AutoDeployManifest.xml.
            this.manifestFileName = BuildManifestFileName(deploymentPath, customizationName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoDeployManifest" /> class.
        /// </summary>
        /// <param name="manifestStream">The manifest stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="manifestStream" /> is <see langword="null" />.</exception>
        public AutoDeployManifest(Stream manifestStream)
        {
            if (manifestStream == null)
                throw new ArgumentNullException(nameof(manifestStream));

            // No file name is set, so this instance only reflects the stream's content. The stream
            // stays open and remains the caller's to dispose.
            ReadManifest(
                stream: manifestStream,
                coreManifestHasBeenDeployed: out this.coreManifestHasBeenDeployed,
                manifestAssemblies: out this.deployedAssemblies,
                manifestFiles: out this.deployedFiles);
        }

        ~AutoDeployManifest()
        {
            this.Dispose();
        }

        /// <summary>
        /// Gets a value indicating whether in update mode and this instance has changed.
        /// </summary>
        /// <value><see langword="true" /> if in update mode and this instance has changed; otherwise, <see langword="false" />.</value>
        public bool Changed { get => this.changed; private set => this.changed = value; }

        /// <summary>
        /// Gets a value indicating whether core manifest has been deployed.
        /// </summary>
        /// <value><see langword="true" /> if core manifest's infrastructure files have been deployed; otherwise, <see langword="false" />.</value>
        public bool CoreManifestHasBeenDeployed
        {
            get
            {
                _ = this.EnsureManifestLoaded();
                return this.coreManifestHasBeenDeployed;
            }

            set
            {
                this.EnsureInUpdate();
                if (this.coreManifestHasBeenDeployed != value)
                {
                    this.coreManifestHasBeenDeployed = value;
                    this.Changed = true;
                }
            }
        }

        /// <summary>
        /// Gets the count of AutoDeploy PSA and Customer assemblies or files.
        /// </summary>
        /// <value>The count of AutoDeploy PSA and Customer assemblies or files.</value>
        public int Count
        {
            get
            {
                _ = this.EnsureManifestLoaded();
                return this.deployedAssemblies.Count + this.deployedFiles.Count;
            }
        }

        /// <summary>
        /// Gets the customization name.
        /// </summary>
        /// <value>The customization name.</value>
        public string CustomizationName => this.customizationName;

        /// <summary>
        /// Gets the assemblies that are currently deployed.
        /// </summary>
        /// <value>The assemblies that are currently deployed.</value>
        public IEnumerable<string> DeployedAssemblies
        {
            get
            {
                _ = this.EnsureManifestLoaded();
                // The load runs on the first MoveNext, not when the property is read. Changing the
                // dictionary during enumeration makes the enumerator throw.
                foreach (KeyValuePair<string, AutoDeployAssemblyState> keyValuePair in this.deployedAssemblies)
                {
                    if ((keyValuePair.Value & AutoDeployAssemblyState.Deployed) != 0)
                        yield return keyValuePair.Key;
                }
            }
        }

        /// <summary>
        /// Gets the files that are currently deployed.
        /// </summary>
        /// <value>The files that are currently deployed.</value>
        public IEnumerable<string> DeployedFiles
        {
            get
            {
                _ = this.EnsureManifestLoaded();
                foreach (KeyValuePair<string, AutoDeployFileState> keyValuePair in this.deployedFiles)
                {
                    if (AutoDeployFileState.Deployed == keyValuePair.Value)
                        yield return keyValuePair.Key;
                }
            }
        }

        /// <summary>
        /// Gets the deployment path.
        /// </summary>
        /// <value>The deployment path.</value>
        public string DeploymentPath => this.deploymentPath;

        /// <summary>
        /// Gets a value indicating whether this instance is in a modifying update.
        /// </summary>
        /// <value><see langword="true" /> if in modifying update mode; otherwise, <see langword="false" />.</value>
        public bool InUpdate => this.writeStream != null;

        /// <summary>
        /// Gets the last manifest write time in UTC time zone.
        /// </summary>
        /// <value>The last manifest write time in UTC time zone.</value>
        public DateTime LastManifestWriteTimeUtc
        {
            get => this.lastManifestWriteTimeUtc;
            private set => this.lastManifestWriteTimeUtc = value;
        }

        /// <summary>
        /// Gets the name of the manifest file.
        /// </summary>
        /// <value>The name of the manifest file.</value>
        public string ManifestFileName => this.manifestFileName;

        /// <summary>
        /// Builds the name of the manifest file.
        /// </summary>
        /// <param name="deploymentPath">The deployment directory folder path.</param>
        /// <param name="customizationName">The customization name, or null if this is the base customization.</param>
        /// <returns>Full path of the XML file where the management state is saved.</returns>
        public static string BuildManifestFileName(string deploymentPath, string customizationName)
        {
            return customizationName == null
                ? Path.Combine(deploymentPath, "AutoDeployManifest.xml")
                : Path.Combine(deploymentPath, "AutoDeployManifest_" + customizationName + ".xml");
        }

        /// <summary>
        /// Begins this instance's update state.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">This instance is already in update mode.</exception>
        public void BeginUpdate()
        {
            if (this.InUpdate)
                throw new InvalidOperationException(DeploymentResources.AlreadyInUpdateMode);
            // Only the stream constructor leaves the file name null, so such an instance can be
            // read but never written.
            if (this.ManifestFileName == null)
                throw new InvalidOperationException(DeploymentResources.ManifestFromStreamCannotBeWrittenTo);

            // FileShare.None keeps every other reader and writer out until EndUpdate or
            // CancelUpdate closes the stream. OpenOrCreate creates a missing manifest as an empty
            // file, which ReadManifestCheckingForZeroLength reads as an empty manifest.
            this.writeStream = AutoDeployManifest.OpenManifestWaitingForAccess(() => new FileStream(this.ManifestFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None));
            // This check runs after the open, so a file the open just created counts as existing.
            // When the file is unchanged since the last read, the dictionaries already in memory
            // are kept.
            if (this.ManifestNeedsToBeRead())
            {
                this.ReadManifestCheckingForZeroLength(this.writeStream, out this.coreManifestHasBeenDeployed, out this.deployedAssemblies, out this.deployedFiles);
                // Rewinding lets WriteManifest in EndUpdate overwrite the file from offset zero.
                // The XmlReader does not close the stream, since XmlReaderSettings.CloseInput
                // defaults to false.
                _ = this.writeStream.Seek(offset: 0L, origin: SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Cancels the manifest's update state.
        /// </summary>
        public void CancelUpdate()
        {
            // All in-memory edits are discarded. The null dictionaries and the MinValue time force
            // the next access to reread the file, and closing the stream releases the exclusive
            // lock.
            this.EnsureInUpdate();
            this.deployedAssemblies = null;
            this.deployedFiles = null;
            this.LastManifestWriteTimeUtc = DateTime.MinValue;
            this.Changed = false;
            this.writeStream.Close();
            this.writeStream = null;
        }

        /// <summary>
        /// Clears this instance to an initial state.
        /// </summary>
        public void Clear()
        {
            this.EnsureInUpdate();
            // The setter marks Changed only when the flag was true.
            this.CoreManifestHasBeenDeployed = false;
            if (this.deployedAssemblies.Count > 0)
            {
                this.deployedAssemblies.Clear();
                this.Changed = true;
            }
            if (this.deployedFiles.Count > 0)
            {
                this.deployedFiles.Clear();
                this.Changed = true;
            }
        }

        /// <summary>
        /// Releases resources associated with this instance.
        /// </summary>
        public void Dispose()
        {
            // Only an open update is cancelled, so its unsaved changes are lost; EndUpdate must be
            // called to keep them.
            GC.SuppressFinalize(this);
            if (this.InUpdate)
                this.CancelUpdate();
        }

        /// <summary>
        /// Ends this instance's update state, and saves it if it has changed.
        /// </summary>
        public void EndUpdate()
        {
            this.EnsureInUpdate();

            if (this.Changed)
            {
                this.WriteManifest();
                // This cuts off any bytes past the new end, so a manifest shorter than the
                // previous one leaves no tail of the old XML behind. An unchanged manifest is
                // left as it is.
                this.writeStream.SetLength(this.writeStream.Position);
            }
            this.writeStream.Close();
            this.writeStream = null;

            if (this.Changed)
            {
                this.Changed = false;
                DateTime manifestLastWriteTime;
                // After the close, the file's write time can still equal the time recorded when it
                // was read, since a write may land within the same timestamp tick. Other
                // instances, and this one, detect changes only by that time, so it is pushed to
                // the current time until it differs. LastManifestWriteTimeUtc keeps the old value,
                // so this instance also rereads the file on its next access.
                for (; ; )
                {
                    manifestLastWriteTime = File.GetLastWriteTimeUtc(this.ManifestFileName);
                    if (this.LastManifestWriteTimeUtc != manifestLastWriteTime)
                        break;
                    Thread.Sleep(0);
                    File.SetLastWriteTimeUtc(path: this.ManifestFileName, lastWriteTimeUtc: DateTime.UtcNow);
                }
            }
        }

        /// <summary>
        /// Gets the state of an AssemblyFile.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <returns>An enumerated value indicating the state of a group of manifest files.</returns>
        public AutoDeployAssemblyState GetAssemblyState(string fileName)
        {
            return this.GetManifestItemState(manifest: () => this.deployedAssemblies, key: GetKeyFromAssemblyFileName(fileName));
        }

        /// <summary>
        /// Gets the state of an AutoDeployed file.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <returns>An enumerated value indicating the state of a single file based on the manifest.</returns>
        public AutoDeployFileState GetFileState(string fileName)
        {
            return this.GetManifestItemState(manifest: () => this.deployedFiles, key: GetKeyFromFileName(fileName));
        }

        /// <summary>
        /// Sets the state of an AssemblyFile.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="state">The new file deployment state.</param>
        public void SetAssemblyState(string fileName, AutoDeployAssemblyState state)
        {
            this.SetManifestItemState(deployedAssemblies, GetKeyFromAssemblyFileName(fileName), state);
        }

        /// <summary>
        /// Sets the state of an AutoDeployed file.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="state">The new file deployment state.</param>
        public void SetFileState(string fileName, AutoDeployFileState state)
        {
            this.SetManifestItemState(deployedFiles, GetKeyFromFileName(fileName), state);
        }

        /// <summary>
        /// A name with an assembly extension is keyed without that extension, so it and its
        /// extension-less form share one entry. GetFileNameWithoutExtension also drops any
        /// directory part. Keys are upper-cased the same way as names read from the XML.
        /// </summary>
        private static string GetKeyFromAssemblyFileName(string fileName)
        {
            return FileNameBasedAssemblyRetriever.HasAssemblyExtension(fileName)
                ? GetKeyFromFileName(Path.GetFileNameWithoutExtension(fileName))
                : GetKeyFromFileName(fileName);
        }

        private static string GetKeyFromFileName(string fileName)
        {
            // Case-insensitive compare on windows gets messed up when special chars are compared with particular culture, so do an invariant conversion to upper-case
            // Short story: We are on Windows so we should use case-insensitive comparer, but doing the case conversion makes everything OK no matter the mechanism.
            return fileName.ToUpperInvariant();
        }

        private static FileStream OpenManifestWaitingForAccess(Func<FileStream> openFileStream)
        {
            WaitDialog waitDialog = null;
            try
            {
                FileStream fileStream;
                for (; ; )
                {
                    try
                    {
                        fileStream = openFileStream();
                        break;
                    }
                    catch (IOException e)
                    {
                        // Only this one HRESULT is retried; any other IOException propagates to
                        // the caller. There is no limit on attempts.
                        if (Marshal.GetHRForException(e) != -2147024864)
                            throw;
                    }
                    // The wait notice appears only after the first failed attempt and is shown
                    // once. The finally block closes it whether the open succeeds or an exception
                    // escapes.
                    if (waitDialog == null)
                    {
                        waitDialog = new WaitDialog(null);
                        waitDialog.UpdateText(DeploymentResources.WaitingForManifestFile);
                        waitDialog.Show();
                    }
                }
                return fileStream;
            }
            finally
            {
                if (waitDialog != null)
                    waitDialog.Close();
            }
        }

        private static void ReadAssemblyElement(XmlReader reader, IDictionary<string, AutoDeployAssemblyState> manifestAssemblies)
        {
            AutoDeployAssemblyState state = AutoDeployAssemblyState.None;
            string name = reader.GetAttribute("Name");
            if (ReadBooleanXmlAttribute(reader, "NeedAssociatedFiles", false))
                state |= AutoDeployAssemblyState.NeedsAssociatedFiles;

            // A missing or unparseable Deployed attribute counts as deployed.
            // WriteManifestAssemblyElement writes the attribute only as false, for
            // NotInDeployment.
            if (ReadBooleanXmlAttribute(reader, "Deployed", true))
            {
                state |= AutoDeployAssemblyState.Deployed;
            }
            else
            {
                state |= AutoDeployAssemblyState.NotInDeployment;
            }
            // The name is upper-cased to match the keys built by GetKeyFromFileName. A missing
            // Name attribute makes ToUpperInvariant throw NullReferenceException, and a repeated
            // name makes Add throw ArgumentException.
            manifestAssemblies.Add(key: name.ToUpperInvariant(), value: state);
        }

        private static void ReadAutoDeployManifestElement(XmlReader reader, out IDictionary<string, AutoDeployAssemblyState> manifestAssemblies, out IDictionary<string, AutoDeployFileState> manifestFiles)
        {
            manifestAssemblies = new Dictionary<string, AutoDeployAssemblyState>();
            manifestFiles = new Dictionary<string, AutoDeployFileState>();
            // The element readers only read attributes and leave the reader on the start tag; the
            // Skip below moves past the whole element, including children. Unknown elements are
            // passed over the same way. The loop ends at the root's end tag, where IsStartElement
            // is false.
            while (reader.IsStartElement())
            {
                if (reader.Name == "Assembly")
                {
                    ReadAssemblyElement(reader, manifestAssemblies);
                }
                else if (reader.Name == "File")
                {
                    ReadFileElement(reader, manifestFiles);
                }
                // skip or already read element
                reader.Skip();
            }
        }

        private static bool ReadBooleanXmlAttribute(XmlReader reader, string attributeName, bool defaultValue)
        {
            string attributeValue = reader.GetAttribute(attributeName);
            // This returns defaultValue for a missing, empty or unparseable attribute.
            // bool.TryParse accepts "true" and "false" in any letter case.
            return !string.IsNullOrEmpty(attributeValue) && bool.TryParse(attributeValue, out bool returnValue)
                ? returnValue
                : defaultValue;
        }

        private static void ReadFileElement(XmlReader reader, IDictionary<string, AutoDeployFileState> manifestFiles)
        {
            string name = reader.GetAttribute("Name");
            AutoDeployFileState state;
            if (ReadBooleanXmlAttribute(reader, "Deployed", true))
            {
                state = AutoDeployFileState.Deployed;
            }
            else
            {
                state = AutoDeployFileState.NotInDeployment;
            }
            manifestFiles.Add(key: name.ToUpperInvariant(), value: state);
        }

        private static void ReadManifest(Stream stream, out bool coreManifestHasBeenDeployed, out IDictionary<string, AutoDeployAssemblyState> manifestAssemblies, out IDictionary<string, AutoDeployFileState> manifestFiles)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
                IgnoreWhitespace = true
            };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                _ = reader.MoveToContent();
                if (reader.IsStartElement("AutoDeployManifest"))
                    _ = bool.TryParse(reader.GetAttribute("CoreManifestDeployed"), out coreManifestHasBeenDeployed);
                else
                    coreManifestHasBeenDeployed = false;
                // WriteManifest produces this self-closing root when both dictionaries are empty.
                if (reader.IsEmptyElement)
                {
                    manifestAssemblies = new Dictionary<string, AutoDeployAssemblyState>();
                    manifestFiles = new Dictionary<string, AutoDeployFileState>();
                }
                else
                {
                    // ReadStartElement throws XmlException if the root element has another name.
                    reader.ReadStartElement("AutoDeployManifest");
                    ReadAutoDeployManifestElement(reader, out manifestAssemblies, out manifestFiles);
                }
            }
        }

        private void EnsureInUpdate()
        {
            if (!this.InUpdate)
                throw new InvalidOperationException(DeploymentResources.NotInUpdateMode);
        }

        /// <summary>
        /// This returns true only when the dictionaries were just reread from disk. In update mode
        /// the in-memory state is what EndUpdate will write, so it is never replaced from the file.
        /// An instance built from a stream has no file to reread.
        /// </summary>
        private bool EnsureManifestLoaded()
        {
            if (this.ManifestFileName == null || this.InUpdate)
                // Manifest loaded from a stream, or we are writing the manifest.
                return false;
            if (this.ManifestNeedsToBeRead())
            {
                this.ReadManifest(coreManifestHasBeenDeployed: out this.coreManifestHasBeenDeployed, manifestAssemblies: out this.deployedAssemblies, manifestFiles: out this.deployedFiles);
                return true;
            }
            else if (this.deployedAssemblies == null || this.deployedFiles == null)
            {
                this.deployedAssemblies = new Dictionary<string, AutoDeployAssemblyState>();
                this.deployedFiles = new Dictionary<string, AutoDeployFileState>();
            }
            return false;
        }

        /// <summary>
        /// The manifest is passed as a delegate because EnsureManifestLoaded replaces the
        /// dictionary fields, and the second lookup must see the newly loaded dictionary. A hit in
        /// the cached dictionary returns without checking the file's write time, so the file is
        /// consulted only on a miss or before the first load. A key found nowhere yields default,
        /// the enum's zero value.
        /// </summary>
        private TState GetManifestItemState<TState>(Func<IDictionary<string, TState>> manifest, string key)
        {
            IDictionary<string, TState> state = manifest();
            if (state != null && state.TryGetValue(key, out TState result))
            {
                return result;
            }
            if (this.EnsureManifestLoaded() && manifest().TryGetValue(key, out result))
            {
                return result;
            }
            return default;
        }

        /// <summary>
        /// A LastManifestWriteTimeUtc of DateTime.MinValue means nothing has been read since
        /// construction or the last CancelUpdate. Otherwise the file is reread when it has been
        /// deleted or its write time differs from the recorded one.
        /// </summary>
        private bool ManifestNeedsToBeRead()
        {
            if (this.LastManifestWriteTimeUtc == DateTime.MinValue)
                // never read the manifest, so maybe the manifest doesn't exist or exists and needs to be read
                return File.Exists(this.ManifestFileName);
            FileInfo manifestFileInfo = new FileInfo(this.ManifestFileName);
            return !manifestFileInfo.Exists || manifestFileInfo.LastWriteTimeUtc != this.LastManifestWriteTimeUtc;
        }

        private void ReadManifest(out bool coreManifestHasBeenDeployed, out IDictionary<string, AutoDeployAssemblyState> manifestAssemblies, out IDictionary<string, AutoDeployFileState> manifestFiles)
        {
            using (FileStream manifestStream = AutoDeployManifest.OpenManifestWaitingForAccess(() => new FileStream(this.ManifestFileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read)))
            {
                this.ReadManifestCheckingForZeroLength(manifestStream, out coreManifestHasBeenDeployed, out manifestAssemblies, out manifestFiles);
            }
        }

        private void ReadManifestCheckingForZeroLength(FileStream stream, out bool coreManifestHasBeenDeployed, out IDictionary<string, AutoDeployAssemblyState> manifestAssemblies, out IDictionary<string, AutoDeployFileState> manifestFiles)
        {
            // The time is recorded before reading; it is the value ManifestNeedsToBeRead compares
            // against.
            this.LastManifestWriteTimeUtc = File.GetLastWriteTimeUtc(this.ManifestFileName);
            // A zero-length file, such as one just created by OpenOrCreate, holds no XML, so it is
            // treated as an empty manifest instead of being parsed.
            if (stream.Length > 0)
            {
                ReadManifest(stream, out coreManifestHasBeenDeployed, out manifestAssemblies, out manifestFiles);
            }
            else
            {
                coreManifestHasBeenDeployed = false;
                manifestAssemblies = new Dictionary<string, AutoDeployAssemblyState>();
                manifestFiles = new Dictionary<string, AutoDeployFileState>();
            }
        }

        /// <summary>
        /// The default (zero) state is never stored. Setting it removes the key, so an absent key
        /// and the default state mean the same thing and the manifest lists only non-default
        /// entries. Changed is set even when the stored value is already equal.
        /// </summary>
        private void SetManifestItemState<TState>(IDictionary<string, TState> manifest, string key, TState state) where TState : IComparable
        {
            this.EnsureInUpdate();
            this.Changed = true;
            if (state.CompareTo(default(TState)) == 0)
                manifest.Remove(key);
            else
                manifest[key] = state;
        }

        private void WriteManifest()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // XmlWriterSettings.CloseOutput defaults to false, so disposing the writer flushes
            // into writeStream but leaves it open for the SetLength and Close in EndUpdate.
            using (XmlWriter writer = XmlWriter.Create(writeStream, settings))
            {
                writer.WriteStartElement("AutoDeployManifest");
                writer.WriteStartAttribute("CoreManifestDeployed");
                writer.WriteValue(this.CoreManifestHasBeenDeployed);
                writer.WriteEndAttribute();
                this.WriteManifestAssemblyElement(writer);
                this.WriteManifestFileElement(writer);
                writer.WriteEndElement();
            }
        }

        private void WriteManifestAssemblyElement(XmlWriter writer)
        {
            foreach (KeyValuePair<string, AutoDeployAssemblyState> element in this.deployedAssemblies)
            {
                writer.WriteStartElement("Assembly");
                writer.WriteAttributeString("Name", element.Key);
                if ((element.Value & AutoDeployAssemblyState.NeedsAssociatedFiles) != 0)
                {
                    writer.WriteAttributeString("NeedAssociatedFiles", bool.TrueString);
                }
                // Deployed is written only as false, matching the reader's default of true when
                // the attribute is absent.
                if ((element.Value & AutoDeployAssemblyState.NotInDeployment) != 0)
                {
                    writer.WriteAttributeString("Deployed", bool.FalseString);
                }
                writer.WriteEndElement();
            }
        }

        private void WriteManifestFileElement(XmlWriter writer)
        {
            foreach (KeyValuePair<string, AutoDeployFileState> element in this.deployedFiles)
            {
                writer.WriteStartElement("File");
                writer.WriteAttributeString("Name", element.Key);
                if (element.Value == AutoDeployFileState.NotInDeployment)
                {
                    writer.WriteAttributeString("Deployed", bool.FalseString);
                }
                writer.WriteEndElement();
            }
        }
    }
}
