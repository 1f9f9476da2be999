/*
 * Rejects a configuration whose core deployment type is not Auto while one or more customizations
 * deploy automatically, and reports the offending customization names through the callback the
 * caller supplies.
 */
using System;
using System.Linq;
using Ice.Lib.Properties;

namespace Ice.Lib
{
    internal class ConfigurationVerifier
    {
        private readonly Action<string> showMessage;

        public ConfigurationVerifier(Action<string> showMessage)
        {
            this.showMessage = showMessage;
        }

        public bool Verify(Configuration configuration)
        {
            return CoreDeploymentMustBeAutoIfAnyCustomizationIs(configuration);
        }

        private bool CoreDeploymentMustBeAutoIfAnyCustomizationIs(Configuration configuration)
        {
            if (configuration.DeploymentType != Configuration.DeployType.Auto)
            {
                // This query is lazy: Any runs it once and the Select inside the join runs it
                // again to collect the names.
                var customizations = configuration.Customizations.Where(customization => customization.DeployMethod == Configuration.DeployType.Auto);
                if (customizations.Any())
                {
                    string customizationNames = string.Join(", ", customizations.Select(customization => customization.Name));
                    string message = string.Format(Properties.Resources.CoreDeployMustBeAutoIfCustomIsAuto, customizationNames);
                    showMessage.Invoke(message);
                    // Returns false after showing the message and leaves the caller to act on it.
                    // An Auto core, or no Auto customization, passes.
                    return false;
                }
            }

            return true;
        }
    }
}
