/*
 * Runs a client update as a chain of inner actions. Each is started with RunInnerAction and a
 * callback that checks the previous step for failure before starting the next. With Optimize or
 * Unoptimize on the command line only that step runs. Otherwise the order is: stop the session
 * manager, optionally unoptimize and clear the client directory, optionally clear the settings
 * directory, deploy the primary package, deploy each customization that needs it one at a time
 * from a queue, update configurations, optionally create a shortcut, restart the session manager,
 * and optimize collected assemblies. Failure branches and the last step lead to Finished, which
 * saves optimizer state, may relaunch the client and raises OnComplete.
 */
using Ice.Lib.Deployment;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Ice.Lib.Utilities;
using System.Windows.Forms;

namespace Ice.Lib.Actions
{

    public sealed class AutoUpdateAction : ActionBase
    {
        /// <summary>
        /// The same list instance is handed to every deploy action built here;
        /// AfterStartSessionManager runs OptimizeAction over it only when it is non-empty.
        /// </summary>
        readonly IList<FileInfo> assembliesToOptimize = new List<FileInfo>();
        readonly System.Action<System.Action> invokeOnUIThread;
        readonly ProtectedFileDeterminer protectedFileDeterminer;
        readonly ProgramSettings settings;
        /// <summary>
        /// Loaded only when the server lists customizations; QueueNextCustomization compares each
        /// customization's version against it.
        /// </summary>
        Configuration localConfiguration;
        /// <summary>
        /// Created in AfterMainApplicationDeploy and drained by QueueNextCustomization, one deploy
        /// per call.
        /// </summary>
        Queue<Customization> serverCustomizationToProcess;
        /// <summary>
        /// Set by the callback given to StopSessionManagerAction and used later to restart the same
        /// service.
        /// </summary>
        string sessionManagerServiceName;

        public AutoUpdateAction(ProgramSettings settings, ProtectedFileDeterminer protectedFileDeterminer, System.Action<System.Action> invokeOnUIThread)
        {
            this.settings = settings;
            this.protectedFileDeterminer = protectedFileDeterminer;
            this.invokeOnUIThread = invokeOnUIThread;
        }

        /// <summary>
        /// Picks one of three entry steps; because the checks are exclusive, Optimize wins over
        /// Unoptimize if both are set.
        /// </summary>
        protected override void InnerRun()
        {
            if (this.settings.CommandArguments.Optimize)
            {
                RunInnerAction(new OptimizeAction(this.invokeOnUIThread), AfterOptimize);
            }
            else if (this.settings.CommandArguments.Unoptimize)
            {
                RunInnerAction(new UnoptimizeAction(this.invokeOnUIThread), Finished);
            }
            else
            {
                // The lambda captures the stopped service's name so AfterCreateNewClientShortCut
                // can restart that same service.
                RunInnerAction(new StopSessionManagerAction(this.settings.LocalConfiguration.SessionManagerUri, (value) => { this.sessionManagerServiceName = value; }),AfterStopSessionManager);
            }
        }

        /// <summary>
        /// True only when the core type is Auto and the customization type is not. E.g. core Auto
        /// with customization Zip gives true, core Auto with customization Auto gives false, and
        /// core Zip gives false whatever the customization uses.
        /// </summary>
        internal static bool ShouldCustomizationWriteManifest(Configuration.DeployType coreDeployType, Configuration.DeployType customDeployType) => (coreDeployType == Configuration.DeployType.Auto) && (customDeployType != Configuration.DeployType.Auto);

        /// <summary>
        /// Chooses the action by the customization's own DeployMethod, reading from the
        /// customization's folder under deploymentPath. deploymentType, the core type, only decides
        /// whether the Zip and XCopy actions write a manifest; the Auto action is built without
        /// that flag.
        /// </summary>
        internal DeployActionBase BuildDeployActionForCustomization(Customization customization, string deploymentPath, Configuration.DeployType deploymentType)
        {
            string folder = PathBuilder.GetCustomizationDeploymentFolder(deploymentPath, customization);

            switch (customization.DeployMethod)
            {
                case Configuration.DeployType.Zip:
                    // The package is named after the customization, e.g. a customization named
                    // Sales resolves to Sales.zip inside its folder.
                    System.Uri zipLocation = StreamHelperBase.BuildUri(folder, customization.Name + ".zip");
                    return new ZipDeployAction(this.settings, this.invokeOnUIThread, zipLocation, customization, this.assembliesToOptimize, this.protectedFileDeterminer, ShouldCustomizationWriteManifest(deploymentType, customization.DeployMethod));

                case Configuration.DeployType.Auto:
                    return new AutoDeployAction(this.settings, this.invokeOnUIThread, new System.Uri(folder), customization, this.assembliesToOptimize, this.protectedFileDeterminer);

                default: //This is used for xcopy and webcopy- anything else is just going to end up in here.
                    return new XCopyDeployAction(this.settings, this.invokeOnUIThread, folder, customization, this.assembliesToOptimize, this.protectedFileDeterminer, ShouldCustomizationWriteManifest(deploymentType, customization.DeployMethod));
            }
        }

        /// <summary>
        /// The primary deployment passes null as the customization and false as the manifest flag.
        /// Zip reads deploymentPackage directly from deploymentPath, while Auto and the default
        /// case use the Client subfolder of deploymentPath.
        /// </summary>
        public DeployActionBase BuildDeployActionForPrimaryDeployment(Configuration.DeployType deploymentType, string deploymentPath, string deploymentPackage)
        {
            switch (deploymentType)
            {
                case Configuration.DeployType.Zip:
                    System.Uri zipLocation = StreamHelperBase.BuildUri(deploymentPath, deploymentPackage);
                    return new ZipDeployAction(this.settings, this.invokeOnUIThread, zipLocation, null, this.assembliesToOptimize, this.protectedFileDeterminer, false);
                case Configuration.DeployType.Auto:
                    // Auto needs a URI for the stream helpers; the default case below keeps a
                    // plain path string.
                    System.Uri serverPath = StreamHelperBase.BuildUri(deploymentPath, "Client");
                    return new AutoDeployAction(this.settings, this.invokeOnUIThread, serverPath, null, this.assembliesToOptimize, this.protectedFileDeterminer);
                default: //This is used for xcopy and webcopy- anything else is just going to end up in here.
                    string serverPathStr = Path.Combine(deploymentPath, "Client");
                    return new XCopyDeployAction(this.settings, this.invokeOnUIThread, serverPathStr, null, this.assembliesToOptimize, this.protectedFileDeterminer, false);
            }
        }

        /// <summary>
        /// Restarts the executable in the working path with the same config file and launch type;
        /// Finished calls this only when no InstallPath was given.
        /// </summary>
        void LaunchBrironixExe()
        {
            string brironixPath = Path.Combine(Program.WorkingPath, "Brironix.exe");
            Process.Start(brironixPath, this.BuildRestartCommandArguments());
        }
        /// <summary>
        /// Example: with a config file of "a.sysconfig" and a launch type of "Test", this yields
        /// -ski -Config="a.sysconfig" -Test.
        /// </summary>
        string BuildRestartCommandArguments()
        {
            AutoUpdateCommandArguments commandArgs = this.settings.CommandArguments;
            // -ski always comes first; a null or empty config name or launch type is simply left
            // out, giving just -ski.
            string restartCmdLine = "-ski";
            if(!string.IsNullOrEmpty(commandArgs.ConfigurationFileName))
            {
                // The quotes keep a config path that contains spaces as a single argument.
                restartCmdLine += " -Config=\"" + commandArgs.ConfigurationFileName + "\"";
            }
            if(!string.IsNullOrEmpty(commandArgs.LaunchType))
            {
                restartCmdLine += " -" + commandArgs.LaunchType;
            }
            return restartCmdLine;
        }

        /// <summary>
        /// Used when RunOnSuccess is supplied; that value becomes the whole argument string for the
        /// launched executable, replacing the restart arguments.
        /// </summary>
        private void LaunchBrironixExeOnSuccess()
        {
            // MoveFileEx with a null target and the delay-until-reboot flag queues each path for
            // deletion at the next reboot. The directory is queued after its files because a
            // directory can only be removed once it is empty.
            NativeMethods.MoveFileEx(Path.Combine(this.settings.RunningPath, "AutoUpdate.exe"),null, NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT); //MH1605675
            NativeMethods.MoveFileEx(Path.Combine(this.settings.RunningPath, "ICSharpCode.SharpZipLib.dll"), null, NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT); //MH1605675
            NativeMethods.MoveFileEx(this.settings.RunningPath, null, NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);// Delet entire AutoUpdate directory AT2222982

            string processToLaunch = Path.Combine(Program.WorkingPath, "Brironix.exe");
            Process.Start(processToLaunch, this.settings.CommandArguments.RunOnSuccess);
        }

        /// <summary>
        /// Reached after the client directory was cleared, or directly when no clearing was needed.
        /// The Always check below relies on AskToClearDocumentsAndSettings having already replaced
        /// Prompt with Always or Never by the time invokeOnUIThread returns.
        /// </summary>
        void AfterClearClientDirectory(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
                Finished(this, System.EventArgs.Empty);
            }
            else
            {
                if (Program.ServerConfiguration.ClearDocAndSettings == Configuration.ClearDirOption.Prompt)
                {
                    this.invokeOnUIThread(AskToClearDocumentsAndSettings);
                }

                if (Program.ServerConfiguration.ClearDocAndSettings == Configuration.ClearDirOption.Always)
                {
                    try
                    {
                        // Clears Program.SettingsPath with a file predicate that accepts every
                        // file and the determiner deciding for directories; the last argument is
                        // true here but false when the client directory is cleared.
                        EnsureDirectoryEmptyAction action = new EnsureDirectoryEmptyAction(new DirectoryInfo(Program.SettingsPath), protectedFileDeterminer.ShouldDeleteDirectorWhenClearingSettingDirectory, (fileInfo, depth) => true, true);
                        RunInnerAction(action, AfterClearDocumentsAndSettings);
                    }
                    catch (Exception ex)
                    {
                        FailureException = ex;
                        Finished(this, System.EventArgs.Empty);
                    }
                }
                else
                {
                    // Any option other than Always skips clearing and goes straight to the primary
                    // deploy decision.
                    AfterClearDocumentsAndSettings(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Deploys the primary package only when ShouldDeployPrimaryDeployment says so, and
        /// otherwise jumps to the post-deploy step; an exception while building or starting the
        /// deploy ends the run through Finished.
        /// </summary>
        void AfterClearDocumentsAndSettings(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
                Finished(this, System.EventArgs.Empty);
            }
            else
            {
                try
                {
                    // ClearClientDir may already be Always or Never here, if the prompt was
                    // answered in AfterStopSessionManager.
                    if(ShouldDeployPrimaryDeployment(this.settings.CommandArguments.ForceUpdate, this.settings.CommandArguments.NewClientFolder, Program.ServerConfiguration.ClearClientDir, this.ArePrimaryDeploymentSameVersion()))
                    {
                        DeployActionBase action = this.BuildDeployActionForPrimaryDeployment(Program.ServerConfiguration.DeploymentType, Program.ServerConfiguration.DeploymentPath, Program.ServerConfiguration.DeploymentPackage);
                        RunInnerAction(action, AfterMainApplicationDeploy);
                    }
                    else
                    {
                        AfterMainApplicationDeploy(this, System.EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    FailureException = ex;
                    Finished(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Compares the server configuration's version with the local one; the primary, clear and
        /// customization decisions all use this result.
        /// </summary>
        private bool ArePrimaryDeploymentSameVersion() => Configuration.VersionsAreTheSame(Program.ServerConfiguration.Version, this.settings.LocalConfiguration.Version);

        /// <summary>
        /// Returns true at the first reason found, in this order: forced update, a non-blank new
        /// client folder, ClearClientDir set to Always, or differing versions. E.g. no force, no
        /// folder, Core and equal versions gives false; unlike ShouldClearTheClientDirectory, Core
        /// alone never forces a deploy here.
        /// </summary>
        internal static bool ShouldDeployPrimaryDeployment(bool forceUpdate, string newClientFolder, Configuration.ClearDirOption clearClientDir, bool primaryVersionsAreTheSame)
        {
            if (forceUpdate) return true;
            if (!string.IsNullOrWhiteSpace(newClientFolder)) return true;
            if (clearClientDir == Configuration.ClearDirOption.Always) return true; //Possible for "Prompt" if the user clicked 'yes' to remove the local client files.
            if (!primaryVersionsAreTheSame) return true;
            return false;
        }

        /// <summary>
        /// Calls back into QueueNextCustomization after each successful customization deploy, so
        /// customizations run strictly one after another.
        /// </summary>
        void AfterCustomDeploy(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
                Finished(this, System.EventArgs.Empty);
            }
            else
            {
                try
                {
                    this.QueueNextCustomization();
                }
                catch (Exception ex)
                {
                    FailureException = ex;
                    Finished(this, System.EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// With no server customizations the chain goes straight to UpdateConfigurationsAction.
        /// Otherwise the local configuration is loaded first, because QueueNextCustomization reads
        /// it for every version comparison.
        /// </summary>
        void AfterMainApplicationDeploy(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
                Finished(this, System.EventArgs.Empty);
            }
            else
            {
                try
                {
                    if (Program.ServerConfiguration.Customizations.Length == 0)
                    {
                        RunInnerAction(new UpdateConfigurationsAction(), AfterUpdateConfigurations);
                    }
                    else
                    {
                        //The localConfiguration file has to be handled here otherwise Customizations defined on Core Config won't deploy.
                        LoadLocalConfiguration();
                        // The queue copies the server array in its given order, so customizations
                        // are considered in the order the server lists them.
                        this.serverCustomizationToProcess = new Queue<Customization>(Program.ServerConfiguration.Customizations);
                        QueueNextCustomization();
                    }
                }
                catch (Exception ex)
                {
                    FailureException = ex;
                    Finished(this, System.EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Both optimize paths end here, and e is passed to Finished unchanged.
        /// </summary>
        void AfterOptimize(object sender, System.EventArgs e)
        {
            Finished(this, e);
        }
        /// <summary>
        /// Runs after the session manager restart. OptimizeAction gets the assemblies the deploy
        /// actions collected; an empty list skips straight to Finished through AfterOptimize.
        /// </summary>
        void AfterStartSessionManager(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
                Finished(this, System.EventArgs.Empty);
            }
            else
            {
                if (this.assembliesToOptimize.Count > 0)
                {
                    RunInnerAction(new OptimizeAction(this.assembliesToOptimize, this.invokeOnUIThread), AfterOptimize);
                }
                else
                {
                    AfterOptimize(this, e);
                }
            }
        }

        /// <summary>
        /// Resolves a Prompt option on the UI thread, then decides whether to clear the client
        /// directory. Clearing first unoptimizes if the optimizer lists any optimized assemblies.
        /// </summary>
        void AfterStopSessionManager(object sender, System.EventArgs e)
        {
            if (Program.ServerConfiguration.ClearClientDir == Configuration.ClearDirOption.Prompt)
            {
                // AskToClearClientDirectory overwrites ClearClientDir with Always or Never, so the
                // check below and every later deploy decision see the user's answer.
                this.invokeOnUIThread(this.AskToClearClientDirectory);
            }

            // E.g. Core with differing server and local versions clears, Core with equal versions
            // does not, and Never does not clear.
            if (ShouldClearTheClientDirectory(Program.ServerConfiguration.ClearClientDir, this.ArePrimaryDeploymentSameVersion()))
            {
                // With no optimized assemblies there is nothing to undo, so the callback is
                // invoked directly instead of running UnoptimizeAction.
                if (Program.Optimizer.OptimizedAssemblies.Count == 0)
                {
                    this.AfterUnoptimizeBeforeClearClientDir(this, System.EventArgs.Empty);
                }
                else
                {
                    try
                    {
                        RunInnerAction(new UnoptimizeAction(this.invokeOnUIThread), this.AfterUnoptimizeBeforeClearClientDir);
                    }
                    catch (Exception ex)
                    {
                        FailureException = ex;
                        Finished(this, System.EventArgs.Empty);
                    }
                }
            }
            else
            {
                this.AfterClearClientDirectory(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears Program.WorkingPath, using the determiner's client-directory rules for both
        /// directories and files, then continues in AfterClearClientDirectory.
        /// </summary>
        void AfterUnoptimizeBeforeClearClientDir(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
                Finished(this, System.EventArgs.Empty);
            }
            else
            {
                try
                {
                    EnsureDirectoryEmptyAction action = new EnsureDirectoryEmptyAction(new DirectoryInfo(Program.WorkingPath), this.protectedFileDeterminer.ShouldDeleteDirectoryWhenClearingClientDir, this.protectedFileDeterminer.ShouldDeleteFileWhenClearingClientDir, false);
                    RunInnerAction(action, this.AfterClearClientDirectory);
                }
                catch(Exception ex)
                {
                    FailureException = ex;
                    Finished(this, System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A desktop shortcut to the executable inside NewClientFolder is created only when that
        /// argument is non-blank; the shortcut reuses the restart arguments.
        /// </summary>
        void AfterUpdateConfigurations(object sender, System.EventArgs e)
        {
            if (CurrentActionHasFailed())
            {
                SetExceptionFromCurrentAction();
                Finished(this, EventArgs.Empty);
            }
            else
            {
                //Create Shortcut
                if (!string.IsNullOrWhiteSpace(this.settings.CommandArguments.NewClientFolder))
                {
                    CreateShortcutAction action = new CreateShortcutAction(
                    Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory), "newBrironix.lnk"),
                    Path.Combine(this.settings.CommandArguments.NewClientFolder, "Brironix.exe"),
                    this.BuildRestartCommandArguments());

                    RunInnerAction(action, AfterCreateNewClientShortCut);
                }
                else
                {
                    AfterCreateNewClientShortCut(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Restarts the service stopped at the start, using the name captured by
        /// StopSessionManagerAction's callback.
        /// </summary>
        void AfterCreateNewClientShortCut(object sender, System.EventArgs e)
        {
            if (CurrentActionHasFailed())
            {
                SetExceptionFromCurrentAction();
                Finished(this, EventArgs.Empty);
            }
            else
            {
                //Restart the Session Manager
                RunInnerAction(new StartSessionManagerAction(this.sessionManagerServiceName), AfterStartSessionManager);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The answer is written into the shared ServerConfiguration, so
        /// every later decision sees Always or Never instead of Prompt.
        /// </summary>
        void AskToClearClientDirectory()
        {
            if (RtlAwareMessageBox.Show(Properties.Resources.AskClearClientDirectory, Properties.Resources.ClearClientDirectoryCaption,
                MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
            {
                Program.ServerConfiguration.ClearClientDir = Configuration.ClearDirOption.Always;
            }
            else
            {
                Program.ServerConfiguration.ClearClientDir = Configuration.ClearDirOption.Never;
            }

        }

        /// <summary>
        /// Follows the same pattern as AskToClearClientDirectory, but for the documents and
        /// settings option read by AfterClearClientDirectory.
        /// </summary>
        void AskToClearDocumentsAndSettings()
        {
            if (RtlAwareMessageBox.Show(Properties.Resources.AskClearDocsAndSettings, Properties.Resources.ClearDocsAndSettingsCaption,
                MessageBoxButtons.YesNo, MessageBoxIcon.None) == DialogResult.Yes)
            {
                Program.ServerConfiguration.ClearDocAndSettings = Configuration.ClearDirOption.Always;
            }
            else
            {
                Program.ServerConfiguration.ClearDocAndSettings = Configuration.ClearDirOption.Never;
            }

        }

        /// <summary>
        /// This is the exit point of the chain: it records the current inner action's failure,
        /// saves optimizer state, relaunches on success, and then raises OnComplete. A save failure
        /// is kept only when no earlier failure exists, so the first error is the one reported.
        /// </summary>
        void Finished(object sender, System.EventArgs e)
        {
            if (this.CurrentActionHasFailed())
            {
                this.SetExceptionFromCurrentAction();
            }
            
            try
            {
                Program.Optimizer.SaveIfChanged();
            }
            catch (Exception ex)
            {
                if(FailureException == null)
                {
                    FailureException = ex;
                }
            }

            if (FailureException == null)
            {
                try
                {
                    // Optimize and Unoptimize runs never warn or relaunch.
                    if (!this.settings.CommandArguments.Optimize && !this.settings.CommandArguments.Unoptimize)
                    {
                        // If the optimizer still reports NeedsOptimize, the user is told on the UI
                        // thread; this does not mark the run as failed.
                        if (Program.Optimizer.NeedsOptimize)
                        {
                            this.invokeOnUIThread(Program.TellUserUnableToOptimize);
                        }
                        // The two launch checks are independent: with no InstallPath and a
                        // RunOnSuccess value, both launches happen, each preceded by a mutex
                        // release call.
                        if (string.IsNullOrEmpty(this.settings.CommandArguments.InstallPath))
                        {
                            Program.ReleaseAutoUpdateMutex();
                            LaunchBrironixExe();
                        }

                        if (this.settings.CommandArguments.RunOnSuccess != null)
                        {
                            Program.ReleaseAutoUpdateMutex();
                            LaunchBrironixExeOnSuccess();
                        }
                    }
                }
                catch (Exception ex)
                {
                    FailureException = ex;
                }
            }

            OnComplete(System.EventArgs.Empty);
        }
        void LoadLocalConfiguration()
        {
            string localConfigurationPath;
            // Uses the -Config file name when one is given, and otherwise
            // config\default.sysconfig; the path is passed unchanged to Configuration.
            if (string.IsNullOrEmpty(this.settings.CommandArguments.ConfigurationFileName))
            {
                localConfigurationPath = "config\\default.sysconfig";
            }
            else
            {
                localConfigurationPath = this.settings.CommandArguments.ConfigurationFileName;
            }

            this.localConfiguration = new Configuration(localConfigurationPath);
        }

        /// <summary>
        /// Dequeues until it finds a customization that needs deploying, starts that deploy and
        /// returns; AfterCustomDeploy calls back in for the next one, and skipped customizations
        /// are dropped. Once the queue is empty, UpdateConfigurationsAction runs. E.g. with queue
        /// A, B, C where only B's version differs, A is dropped and B deploys; the next call drops
        /// C and starts the configuration update.
        /// </summary>
        void QueueNextCustomization()
        {
            //The serverCustomizationToProcess has already been initialized with Program.ServerConfiguration.Customizations so the first call to this method
            //  starts the processing of that list.
            while (this.serverCustomizationToProcess.Count > 0)
            {
                Customization customization = this.serverCustomizationToProcess.Dequeue();
                if (ShouldDeployCustomization(
                    this.settings.CommandArguments.ForceUpdate,
                    this.settings.CommandArguments.NewClientFolder,
                    Program.ServerConfiguration.ClearClientDir,
                    this.ArePrimaryDeploymentSameVersion(),
                    Configuration.VersionsAreTheSame(customization, this.localConfiguration)))
                {
                    // A DeploymentUri argument overrides the server's DeploymentPath for
                    // customizations only; in this class the primary deployment always uses the
                    // server path.
                    string deploymentPath = string.IsNullOrEmpty(this.settings.CommandArguments.DeploymentUri) ? Program.ServerConfiguration.DeploymentPath : this.settings.CommandArguments.DeploymentUri;
                    DeployActionBase action = this.BuildDeployActionForCustomization(customization, deploymentPath, Program.ServerConfiguration.DeploymentType);
                    RunInnerAction(action, this.AfterCustomDeploy);
                    return;
                }
            }
            //We aren't deploying any more customizations, get the updated local customizations written out.
            RunInnerAction(new UpdateConfigurationsAction(), this.AfterUpdateConfigurations);
        }

        /// <summary>
        /// Uses the same order as the primary check, but the clear rule also covers Core with
        /// differing primary versions, so whenever the client directory is cleared, every
        /// customization is deployed again.
        /// </summary>
        internal static bool ShouldDeployCustomization(bool forceUpdate, string newClientFolder, Configuration.ClearDirOption clearClientDir, bool primaryVersionsAreTheSame, bool customVersionsAreTheSame)
        {
            if (forceUpdate) return true;
            if (!string.IsNullOrWhiteSpace(newClientFolder)) return true;
            if (ShouldClearTheClientDirectory(clearClientDir, primaryVersionsAreTheSame)) return true;
            if (!customVersionsAreTheSame) return true;
            return false;
        }

        /// <summary>
        /// Always clears; Core clears only when primary versions differ; any other value, including
        /// an unresolved Prompt, does not clear.
        /// </summary>
        internal static bool ShouldClearTheClientDirectory(Configuration.ClearDirOption clearDirOption, bool primaryVersionsAreTheSame)
        {
            if (clearDirOption == Configuration.ClearDirOption.Always) return true;
            if (clearDirOption == Configuration.ClearDirOption.Core && !primaryVersionsAreTheSame) return true;
            return false;
        }
    }
}
