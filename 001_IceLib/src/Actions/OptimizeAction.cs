/*
 * Registers assemblies with the program's optimizer, reporting progress as files done out of the
 * total. One constructor scans the top level of the working path and turns on assembly
 * optimization in the server configuration. The other takes a given list, such as the one filled
 * during a deploy. When the optimizer cannot optimize, the user is told on the UI thread. Any
 * exception is stored, and OnComplete runs once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Ice.Lib.Properties;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    public class OptimizeAction : ActionBase
    {
        private readonly IList<FileInfo> filesToProcess;
        private readonly Action<Action> invokeOnUIThread;
        private int currentFileIndex;
        private FileInfo currentFileInfo;
        private int totalFiles;

        public OptimizeAction(Action<Action> invokeOnUIThread)
        {
            this.invokeOnUIThread = invokeOnUIThread;
            // This changes the shared server configuration as soon as the action is constructed,
            // before InnerRun.
            Program.ServerConfiguration.OptimizeAssemblies = true;

            DirectoryInfo directory = new DirectoryInfo(Program.WorkingPath);
            // Only files directly in the working path are scanned; subdirectories are not.
            this.filesToProcess = directory.GetFiles();
        }

        public OptimizeAction(IList<FileInfo> filesToProcess, Action<Action> invokeOnUIThread)
        {
            this.filesToProcess = filesToProcess;
            this.invokeOnUIThread = invokeOnUIThread;
        }

        public override ProgressInformation Progress
        {
            get
            {
                // Each field is read once into a local, so the values tested below are the ones
                // reported.
                int currentTotal = this.totalFiles;
                int currentIndex = this.currentFileIndex;
                FileInfo currentFile = this.currentFileInfo;
                // Covers the time before ProcessFiles starts and an empty file list.
                if (currentTotal == 0 || currentFile == null)
                {
                    return new ProgressInformation(Resources.InitializingOptimizer, 0, 100);
                }

                return new ProgressInformation(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.OptimizingAssembly,
                        currentFile.Name),
                    currentIndex,
                    currentTotal);
            }
        }

        protected override void InnerRun()
        {
            try
            {
                if (Program.Optimizer.CanOptimize)
                {
                    ProcessFiles();
                }
                else
                {
                    this.invokeOnUIThread(Program.TellUserUnableToOptimize);
                }
            }
            catch (Exception ex)
            {
                this.FailureException = ex;
            }

            this.OnComplete(EventArgs.Empty);
        }

        private static void ProcessFile(FileInfo fileInfo)
        {
            // Path is empty, so the rules judge the file by name and size alone. The cast to int
            // wraps for files of 2 GB or more.
            TransferFileInformation transferInfo = new TransferFileInformation(fileInfo.Name, string.Empty, (int) fileInfo.Length, fileInfo.LastWriteTimeUtc);
            bool gacFile = Program.Optimizer.ShouldGacFile(transferInfo);
            bool ngenFile = Program.Optimizer.ShouldNGenFile(transferInfo);
            // The optimizer is told separately whether to NGen and whether to GAC the file.
            if (ngenFile || gacFile)
            {
                Program.Optimizer.AddAssembly(fileInfo.FullName, ngenFile, gacFile);
            }
        }

        private void ProcessFiles()
        {
            this.totalFiles = this.filesToProcess.Count;

            foreach (FileInfo fileInfo in this.filesToProcess)
            {
                this.currentFileInfo = fileInfo;
                ProcessFile(fileInfo);
                // Counts files already finished. Example: with 3 files, the index reads 1 while
                // the second file is processed.
                this.currentFileIndex++;
            }
        }
    }
}
