/*
 * Empties a directory, or creates it when it does not exist, while keeping whatever two
 * depth-aware predicates reject. Files are handled before subdirectories. A subdirectory is
 * emptied by recursion and is removed only when everything inside it was deleted, so anything kept
 * also keeps all the directories above it. The root directory itself is never removed. Progress
 * counts only top-level entries. Each error either fails the action or, when ignoreError is set,
 * is traced and skipped. OnComplete is called once at the end.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Ice.Lib.Properties;

namespace Ice.Lib.Actions
{
    public class EnsureDirectoryEmptyAction : ActionBase
    {
        private readonly DirectoryInfo directory;

        /// <summary>
        /// Called with depth 0 for direct children of the root and one more for each nested level.
        /// </summary>
        private readonly Func<DirectoryInfo, int, bool> shouldDeleteDirectory;

        private readonly Func<FileInfo, int, bool> shouldDeleteFile;

        /// <summary>
        /// Set to the number of top-level entries when the root is first listed; it is 0 before
        /// then.
        /// </summary>
        private int maximum;

        private int position = 0;

        /// <summary>
        /// When true, errors are traced but never stored, so the action still reports success.
        /// </summary>
        private bool ignoreError = false;

        public EnsureDirectoryEmptyAction(
            DirectoryInfo directory, Func<DirectoryInfo, int, bool> shouldDeleteDirectory, Func<FileInfo, int, bool> shouldDeleteFile, bool ignoreError)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            this.directory = directory;
            this.shouldDeleteDirectory = shouldDeleteDirectory;
            this.shouldDeleteFile = shouldDeleteFile;
            this.ignoreError = ignoreError;
        }

        public override ProgressInformation Progress
        {
            get
            {
                return new ProgressInformation(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ClearingDirectory,
                        this.directory),
                    this.position,
                    this.maximum);
            }
        }

        protected override void InnerRun()
        {
            try
            {
                if (this.directory.Exists)
                {
                    this.DeleteChildren(this.directory, 0);
                }
                else
                {
                    this.directory.Create();
                }
            }
            catch (Exception ex)
            {
                // A failure that escapes DeleteChildren, such as a listing error, is stored here
                // only when ignoreError is false.
                if (!this.ignoreError)
                {
                    this.FailureException = ex;
                }

                if (TraceProvider.DeployLogSwitch.TraceError)
                {
                    Trace.WriteLine(string.Format("Could not clear {0}. Error: {1}", this.directory?.FullName, ex.Message));
                }
            }

            this.OnComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Returns false when a predicate declined any entry or a subdirectory could not be
        /// emptied. A delete that failed while ignoreError was set still leaves the result true.
        /// </summary>
        private bool DeleteChildren(DirectoryInfo directoryInfo, int level)
        {
            DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();
            FileInfo[] files = directoryInfo.GetFiles();

            if (level == 0)
            {
                // Example: a root with 2 files and 1 subdirectory gives a maximum of 3, and the
                // position steps 1, 2 and 3 as each top-level entry is reached.
                this.maximum = subDirectories.Length + files.Length;
            }

            bool success = true;

            foreach (FileInfo file in files)
            {
                if (level == 0)
                {
                    this.position++;
                }

                if (this.shouldDeleteFile(file, level))
                {
                    try
                    {
                        // The entry is made writable first so that a read-only attribute does not
                        // block the delete.
                        IOHelper.MakeWritable(file);
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        if (TraceProvider.DeployLogSwitch.TraceError)
                        {
                            Trace.WriteLine(string.Format("Failed to delete file {0}. Error: {1}", file?.FullName, ex.Message));
                        }

                        if (!this.ignoreError)
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    // A kept file means this directory cannot be emptied, so its parent will not
                    // try to remove it.
                    success = false;
                }
            }

            foreach (DirectoryInfo subDirectory in subDirectories)
            {
                if (level == 0)
                {
                    this.position++;
                }

                if (this.shouldDeleteDirectory(subDirectory, level))
                {
                    // Contents are removed first, because the delete below removes only a
                    // directory that is already empty.
                    if (this.DeleteChildren(subDirectory, level + 1))
                    {
                        try
                        {
                            IOHelper.MakeWritable(subDirectory);
                            subDirectory.Delete();
                        }
                        catch (Exception ex)
                        {
                            if (TraceProvider.DeployLogSwitch.TraceError)
                            {
                                Trace.WriteLine(string.Format("Failed to delete the folder {0}. Error: {1}", subDirectory?.FullName, ex.Message));
                            }

                            if (!this.ignoreError)
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }

            return success;
        }
    }
}
