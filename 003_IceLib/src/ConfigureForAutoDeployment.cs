/*
 * Builds the assembly retrievers for auto deployment from a configuration: one per customization,
 * plus a core retriever for the server's Client folder when the core deploy type is Auto, combined
 * by the composite builder. The setup method then finds the core retriever, the one with no
 * customization name, and fetches the server copy of the configuration file. It merges that copy
 * into the local file, and if a merge happened it reloads the configuration and rebuilds the
 * retrievers. Only then does it derive the sessionless retriever. A manifest state marks the
 * config file as handled, so later runs skip the fetch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Ice.Lib.Deployment;
using Ice.Lib.Utilities;

namespace Ice.Lib
{
   internal class ConfigureForAutoDeployment
   {
      private IAssemblyRetriever autoDeployAssemblyRetriever;
      private IAssemblyRetriever sessionlessAssemblyRetriever;

      public IAssemblyRetriever AutoDeployAssemblyRetriever
      {
         get { return autoDeployAssemblyRetriever; }
      }

      public IAssemblyRetriever SessionlessAssemblyRetriever
      {
         get { return sessionlessAssemblyRetriever; }
      }

      /// <summary>
      /// The configuration is passed by ref because it may be replaced with a freshly loaded
      /// instance of the same file, so callers must use the value it holds afterwards.
      /// </summary>
      public void SetUpAssemblyRetrieversAndPossiblyGetNewConfiguration(ref Configuration configuration)
      {
         this.autoDeployAssemblyRetriever = BuildAutoDeployAssemblyRetriever(configuration);
         if (this.autoDeployAssemblyRetriever != null)
         {
            var autoDeployRetriever = GetCoreAutoDeployAssemblyRetriever(this.autoDeployAssemblyRetriever);
            if (autoDeployRetriever != null && DetermineIfNewConfigurationIsNecessaryAndRetrieveIt(configuration, autoDeployRetriever))
            {
               configuration = new Configuration(configuration.FileName); // replacing the old one with the new one
               // The retrievers are rebuilt so that they come from the merged file's settings, not
               // the in-memory copy loaded before the merge.
               this.autoDeployAssemblyRetriever = BuildAutoDeployAssemblyRetriever(configuration);
            }
         }

         // This runs even when no auto deploy retriever was built, so it may be handed null.
         this.sessionlessAssemblyRetriever = Brironix.BuildSessionlessAssemblyRetriever(autoDeployAssemblyRetriever);
      }

      /// <summary>
      /// Yields the start retriever when it is itself an auto deploy retriever. Otherwise it yields
      /// the auto deploy members of a composite, one level deep. A null start yields nothing.
      /// </summary>
      public static IEnumerable<AutoDeployAssemblyRetriever> AllAutoDeployAssemblyRetrievers(
         IAssemblyRetriever startRetriever)
      {
         if (startRetriever == null)
            yield break;

         var retriever = startRetriever as AutoDeployAssemblyRetriever;
         if (retriever != null)
         {
            yield return retriever;
         }
         else
         {
            var compositeRetriever = startRetriever as CompositeAssemblyRetriever;
            if (compositeRetriever != null)
            {
               foreach (var assemblyRetriever in compositeRetriever.AssemblyRetrievers)
               {
                  retriever = assemblyRetriever as AutoDeployAssemblyRetriever;
                  if (retriever != null)
                  {
                     yield return retriever;
                  }
               }
            }
         }
      }

      public static IAssemblyRetriever BuildAutoDeployAssemblyRetriever(Configuration configuration)
      {
         var retrievers = new List<IAssemblyRetriever>();

         var pathResolver = new AutoDeployRetrieverState(System.IO.Directory.GetCurrentDirectory());
         // Customizations are visited in reverse, and the core retriever is appended after the
         // loop. For example, customizations A and B with an Auto core give the order B, A, core.
         foreach (var customization in configuration.Customizations.AsEnumerable().Reverse())
         {
            var retriever = BuildRetriever(pathResolver, configuration.DeploymentPath, customization);
            retrievers.Add(retriever);
         }

         if (configuration.DeploymentType == Configuration.DeployType.Auto)
         {
            var retriever = new AutoDeployAssemblyRetriever(pathResolver, null,
               StreamHelperBase.BuildUri(configuration.DeploymentPath, "Client"));
            retrievers.Add(retriever);
         }

         // The shared state object keeps a reference to the same simple or composite retriever
         // that is returned.
         return pathResolver.CompositeAutoRetriever = CompositeAssemblyRetriever.BuildSimpleOrCompositeAssemblyRetriever(retrievers);
      }

      /// <summary>
      /// Ensures the required files of every auto deploy retriever have been deployed.
      /// </summary>
      /// <param name="autoDeployRetriever">Retriever to evaluate for auto deploy retrivers within it.</param>
      public static void EnsureAutoDeployCoreManifestFilesHaveBeenDeployed(IAssemblyRetriever autoDeployRetriever)
      {
         foreach (var retriever in AllAutoDeployAssemblyRetrievers(autoDeployRetriever))
         {
            retriever.EnsureRequiredFilesAreDeployed();
         }
      }

      private static IAssemblyRetriever BuildRetriever(AutoDeployRetrieverState retrieverState, string deploymentPath,
         Customization customization)
      {
         if (customization.DeployMethod == Configuration.DeployType.Auto)
         {
            // A customization's files come from Custom\Client\DirectoryName under the deployment
            // path, while the core uses the Client folder.
            Uri serverDeployment = StreamHelperBase.BuildUri(deploymentPath, @"Custom\Client\" + customization.DirectoryName);
            return new AutoDeployAssemblyRetriever(retrieverState, customization.Name, serverDeployment);
         }

         return new NonAutoDeployAssemblyRetriever(retrieverState, customization.Name);
      }

      private static AutoDeployAssemblyRetriever GetCoreAutoDeployAssemblyRetriever(IAssemblyRetriever startRetriever)
      {
         // Only the core retriever is built with a null customization name, so that null is how it
         // is picked out here.
         return AllAutoDeployAssemblyRetrievers(startRetriever)
            .Where(retriever => retriever.CustomizationName == null)
            .FirstOrDefault();
      }

      /// <summary>
      /// Returns true when it has updated a file and the client needs to reload their configuration file.
      /// </summary>
      private static bool DetermineIfNewConfigurationIsNecessaryAndRetrieveIt(Configuration configuration,
         AutoDeployAssemblyRetriever autoDeployRetriever)
      {
         var manifests = autoDeployRetriever.RetrieverState.Manifests;
         // The manifest key and the server path share one relative name. For example, a local file
         // x.config maps to config\x.config.
         var fileName = System.IO.Path.Combine("config", System.IO.Path.GetFileName(configuration.FileName));
         // A Deleted state means this file was already handled, so nothing is fetched and no
         // reload is requested.
         if (manifests.GetFileState(autoDeployRetriever.CustomizationName, fileName) == AutoDeployFileState.Deleted)
            return false;

         StreamHelperBase streamHelper = StreamHelperFactory.Create(
            StreamHelperBase.BuildUri(autoDeployRetriever.ServerDeployment, fileName));

         Stream serverStream = null;
         try
         {
            serverStream = streamHelper.OpenReadOnlyStream();
         }
         catch (System.Exception e)
         {
            // Only a missing server file is tolerated, which leaves serverStream null. Any other
            // failure propagates.
            if (!streamHelper.IsFileNotFoundException(e))
            {
               throw;
            }
         }

         if (serverStream != null)
         {
            // The local XML is merged with the server stream and saved back over the same file
            // before the manifest is touched.
            XmlDocument localConfigurationXml = new XmlDocument();
            localConfigurationXml.Load(configuration.FileName);
            XmlDocument updatedLocalConfigurationXml = ConfigurationUpdater.UpdateLocalConfigurationXml(localConfigurationXml, serverStream,
               configuration.FileName);
            updatedLocalConfigurationXml.Save(configuration.FileName);
         }

         // The state is set to Deleted even when the server had no file, so neither outcome is
         // retried. EndUpdate sits in finally so it still runs if SetFileState throws.
         manifests.BeginUpdate();
         try
         {
            manifests.SetFileState(autoDeployRetriever.CustomizationName, fileName, AutoDeployFileState.Deleted);
         }
         finally
         {
            manifests.EndUpdate();
         }

         // True only when a server copy was merged, which tells the caller to reload the
         // configuration.
         return serverStream != null;
      }
   }
}
