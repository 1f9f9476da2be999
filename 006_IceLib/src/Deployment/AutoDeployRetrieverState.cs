using System;
using System.Threading;
using Ice.Lib.Utilities;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// State that can be accessed by all of the auto retrievers that are retrieving files.
    /// </summary>
    public class AutoDeployRetrieverState
    {
        private readonly string deploymentPath;

        private readonly CompositeManifest manifests;

        private IAssemblyRetriever compositeAutoRetriever;

        private int retrieveDepth;

        private WaitDialog waitDialog;

        public AutoDeployRetrieverState(string deploymentPath)
        {
            this.deploymentPath = deploymentPath;
            manifests = new CompositeManifest(deploymentPath);
        }

        /// <summary>
        /// The one assembly retriever that's used by all auto retrievers, so that auto retrievers can retrieve
        /// references to any type of retriever.
        /// </summary>
        public IAssemblyRetriever CompositeAutoRetriever
        {
            get
            {
                return compositeAutoRetriever;
            }

            set
            {
                compositeAutoRetriever = value;
            }
        }

        /// <summary>
        /// Gets the local path of the deployment directory.
        /// </summary>
        public string DeploymentPath => deploymentPath;

        public CompositeManifest Manifests => manifests;

        /// <summary>
        /// Nested retrieves share one manifest batch: it opens at depth 1 and ends when the depth
        /// returns to 0.
        /// </summary>
        public void BeginRetrieve()
        {
            // One thread retrieves at a time; the lock is reentrant, so nested retrieves on that
            // thread go on.
            Monitor.Enter(this);
            retrieveDepth++;
            if (retrieveDepth == 1)
            {
                StartFirstRetrieve();
            }
        }

        /// <summary>
        /// An unmatched EndRetrieve throws rather than taking the depth below zero.
        /// </summary>
        public void EndRetrieve()
        {
            if (retrieveDepth == 0)
            {
                throw new InvalidOperationException(
                    "BeginRetrieve must be called before EndRetrieve.");
            }
            retrieveDepth--;
            try
            {
                if (retrieveDepth == 0)
                {
                    EndLastRetrieve();
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Creates and shows the dialog on first use, then only updates its text; Refresh repaints
        /// it immediately.
        /// </summary>
        public void ShowDeploymentText(string text)
        {
            if (waitDialog == null)
            {
                waitDialog = new WaitDialog(null);
                waitDialog.UpdateText(text);
                waitDialog.Show();
            }
            else
            {
                waitDialog.UpdateText(text);
            }

            waitDialog.Refresh();
        }

        /// <summary>
        /// The manifest batch is committed before the dialog closes. The dialog is closed only
        /// here, after the outermost retrieve ends.
        /// </summary>
        private void EndLastRetrieve()
        {
            Manifests.EndUpdate();

            ReleaseWaitDialog();
        }

        private void ReleaseWaitDialog()
        {
            if (waitDialog != null)
            {
                waitDialog.Close();
                waitDialog = null;
            }
        }

        private void StartFirstRetrieve()
        {
            Manifests.BeginUpdate();
        }
    }
}
