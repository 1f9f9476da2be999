/*
 * Keeps one AutoDeployManifest per customization name under a single deployment path and wraps
 * changes to them in one batch. A caller opens the batch with BeginUpdate, then reads or sets
 * assembly, file and core-deployed state by customization name. The first set on a manifest calls
 * that manifest's BeginUpdate and records it. EndUpdate or CancelUpdate then ends or cancels every
 * recorded manifest and closes the batch. Manifests are created on first lookup and kept for the
 * life of this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ice.Lib.Deployment
{
    public class CompositeManifest
    {
        private readonly string deploymentPath;
        /// <summary>
        /// True between BeginUpdate and the matching EndUpdate or CancelUpdate.
        /// </summary>
        private bool inUpdate;
        private readonly List<AutoDeployManifest> manifests = new List<AutoDeployManifest>();
        /// <summary>
        /// Manifests whose BeginUpdate was called in the current batch; the set holds each one
        /// once, so each gets exactly one EndUpdate or CancelUpdate.
        /// </summary>
        private readonly HashSet<AutoDeployManifest> updatedManifests = new HashSet<AutoDeployManifest>();

        public CompositeManifest(string deploymentPath)
        {
            if (string.IsNullOrWhiteSpace(deploymentPath))
            {
                throw new ArgumentException("Value cannot be empty.", "deploymentPath");
            }

            this.deploymentPath = deploymentPath;
        }

        public string DeploymentPath => deploymentPath;

        /// <summary>
        /// Batches do not nest: a second BeginUpdate before EndUpdate throws.
        /// AutoDeployRetrieverState calls this only when its retrieve depth reaches 1.
        /// </summary>
        public void BeginUpdate()
        {
            if (inUpdate)
            {
                throw new InvalidOperationException(
                    "BeginUpdate was already called. You "
                    + "must call EndUpdate before calling BeginUpdate again.");
            }

            inUpdate = true;
        }

        public void CancelUpdate()
        {
            if (!inUpdate)
            {
                throw new InvalidOperationException(
                    "BeginUpdate must be called before calling CancelUpdate.");
            }

            CancelAllUpdates();
        }

        public void EndUpdate()
        {
            if (!inUpdate)
            {
                throw new InvalidOperationException(
                    "BeginUpdate must be called before EndUpdate is called.");
            }

            EndAllUpdates();
        }

        /// <summary>
        /// Getters never begin a manifest update, but an unknown customization name still creates
        /// and keeps a new manifest.
        /// </summary>
        public AutoDeployAssemblyState GetAssemblyState(
            string customizationName,
            string fileName)
        {
            return GetManifest(customizationName).GetAssemblyState(fileName);
        }

        public bool GetCoreManifestHasBeenDeployed(
            string customizationName)
        {
            return GetManifest(customizationName).CoreManifestHasBeenDeployed;
        }

        public AutoDeployFileState GetFileState(
            string customizationName,
            string fileName)
        {
            return GetManifest(customizationName).GetFileState(fileName);
        }

        /// <summary>
        /// There is no inUpdate check here: a set made outside a batch still opens the manifest's
        /// update and records it, and the next batch's EndUpdate or CancelUpdate closes it.
        /// </summary>
        public void SetAssemblyState(
            string customizationName,
            string fileName,
            AutoDeployAssemblyState state)
        {
            AutoDeployManifest manifest = GetManifest(customizationName);
            EnsureManifestIsUpdatable(manifest);

            manifest.SetAssemblyState(fileName, state);
        }

        public void SetCoreManifestHasBeenDeployed(
            string customizationName,
            bool deployed)
        {
            AutoDeployManifest manifest = GetManifest(customizationName);
            EnsureManifestIsUpdatable(manifest);

            manifest.CoreManifestHasBeenDeployed = deployed;
        }

        public void SetFileState(
            string customizationName,
            string fileName,
            AutoDeployFileState state)
        {
            AutoDeployManifest manifest = GetManifest(customizationName);
            EnsureManifestIsUpdatable(manifest);

            manifest.SetFileState(fileName, state);
        }

        /// <summary>
        /// Only the first change to a manifest in a batch starts its update; for example, three
        /// SetFileState calls for customization X lead to one X.BeginUpdate.
        /// </summary>
        private void EnsureManifestIsUpdatable(AutoDeployManifest manifest)
        {
            if (!updatedManifests.Contains(manifest))
            {
                updatedManifests.Add(manifest);
                manifest.BeginUpdate();
            }
        }

        /// <summary>
        /// The set is cleared and inUpdate reset only after the loop, so if a manifest's
        /// CancelUpdate throws, the batch stays open with every manifest still recorded.
        /// </summary>
        private void CancelAllUpdates()
        {
            foreach (AutoDeployManifest manifest in updatedManifests)
            {
                manifest.CancelUpdate();
            }

            updatedManifests.Clear();
            inUpdate = false;
        }

        /// <summary>
        /// Same order as CancelAllUpdates: if a manifest's EndUpdate throws, the set and inUpdate
        /// are left unchanged.
        /// </summary>
        private void EndAllUpdates()
        {
            foreach (AutoDeployManifest manifest in updatedManifests)
            {
                manifest.EndUpdate();
            }

            updatedManifests.Clear();
            inUpdate = false;
        }

        /// <summary>
        /// A linear search that compares names with ==, which is ordinal and case-sensitive; a null
        /// name matches a manifest created with null.
        /// </summary>
        private AutoDeployManifest GetManifest(string customizationName)
        {
            AutoDeployManifest manifest = manifests
                .Where(thisManifest => thisManifest.CustomizationName == customizationName)
                .FirstOrDefault();

            if (manifest == null)
            {
                manifest = new AutoDeployManifest(DeploymentPath, customizationName);
                manifests.Add(manifest);
            }

            return manifest;
        }
    }
}
