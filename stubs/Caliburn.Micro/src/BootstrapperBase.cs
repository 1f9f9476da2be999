// Stand-in for the WPF platform part of Caliburn.Micro: BootstrapperBase, the start of a
// Caliburn application. Created from the application's resources, it hooks the application's
// Startup so that OnStartup runs, and sets up the WPF platform for Caliburn.Micro.Core.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Base of an application's bootstrapper.
    /// </summary>
    public abstract class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool isInitialized;

        /// <param name="useApplication">True when the bootstrapper runs inside the WPF
        /// application (Application.Current), whose Startup it then hooks.</param>
        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        /// <summary>
        /// Sets up the platform (UI thread, view close) and, when the application is used,
        /// hooks its Startup to OnStartup. Runs once.
        /// </summary>
        public void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            isInitialized = true;
            PlatformProvider.Current = new XamlPlatformProvider();

            if (useApplication)
            {
                Application application = Application.Current;
                if (application != null)
                {
                    application.Startup += OnStartup;
                }
            }
        }

        /// <summary>
        /// Called when the application starts.
        /// </summary>
        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }
    }
}
