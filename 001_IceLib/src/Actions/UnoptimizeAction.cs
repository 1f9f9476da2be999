/*
 * Removes every assembly the optimizer has on record and reports progress while doing so. The
 * constructor turns on the server configuration's OptimizeAssemblies flag. InnerRun then checks
 * Program.Optimizer.CanOptimize. It removes each record from a snapshot of the collection, or
 * shows a message on the UI thread if it cannot optimize. OnComplete runs in both cases. Progress
 * reads the three progress fields that ProcessAssemblies writes as it goes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ice.Lib.Properties;

namespace Ice.Lib.Actions
{
    /// <summary>
    /// Takes every assembly recorded as optimized out of the GAC and the native image cache again,
    /// dropping its record.
    /// </summary>
    public class UnoptimizeAction : ActionBase
    {
        /// <summary>
        /// Used here only to show the message that optimizing is not possible.
        /// </summary>
        private readonly Action<Action> invokeOnUIThread;
        /// <summary>
        /// Counts finished removals and goes up after each RemoveAssembly returns. While the third
        /// of five is being removed, Progress shows 2 of 5 with the third assembly's name.
        /// </summary>
        private int currentFileIndex;
        private OptimizedAssemblyInformation currentAssembly;
        private int totalFiles;

        public UnoptimizeAction(Action<Action> invokeOnUIThread)
        {
            this.invokeOnUIThread = invokeOnUIThread;
            // As for an optimize request, the registrations are undone whatever the server setting.
            Program.ServerConfiguration.OptimizeAssemblies = true;
        }

        public override ProgressInformation Progress
        {
            get
            {
                // Each field is read once into a local, so the check and the message use one
                // consistent set of values.
                int currentTotal = this.totalFiles;
                int currentIndex = this.currentFileIndex;
                OptimizedAssemblyInformation current = this.currentAssembly;
                // Before the total is set, or when there are no records, a plain 0 of 100 message
                // is shown.
                if (currentTotal == 0 || current == null)
                {
                    return new ProgressInformation(Resources.UnoptimizingAssemblies, 0, 100);
                }

                return new ProgressInformation(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.UnoptimizingAssembly,
                        current.AssemblyName),
                    currentIndex,
                    currentTotal);
            }
        }

        protected override void InnerRun()
        {
            try
            {
                // When this is false nothing is removed, and the action still completes with no
                // failure recorded.
                if (Program.Optimizer.CanOptimize)
                {
                    ProcessAssemblies();
                }
                else
                {
                    this.invokeOnUIThread(Program.TellUserUnableToOptimize);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop at the assembly being removed. It is stored instead
                // of thrown so that OnComplete still runs.
                this.FailureException = ex;
            }

            this.OnComplete(EventArgs.Empty);
        }

        private void ProcessAssemblies()
        {
            // The records are copied first because RemoveAssembly takes each one out of the
            // collection being walked.
            OptimizedAssemblyCollection optimizedAssemblies = Program.Optimizer.OptimizedAssemblies;
            List<OptimizedAssemblyInformation> assemblies = new List<OptimizedAssemblyInformation>();
            for (int i = 0; i < optimizedAssemblies.Count; i++)
            {
                assemblies.Add(optimizedAssemblies.GetByIndex(i));
            }

            this.totalFiles = assemblies.Count;
            foreach (OptimizedAssemblyInformation info in assemblies)
            {
                this.currentAssembly = info;
                Program.Optimizer.RemoveAssembly(info);
                this.currentFileIndex++;
            }
        }
    }
}
