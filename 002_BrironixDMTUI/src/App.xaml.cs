using System.Windows;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// The WPF application; its resources create the DMTBootstrapper.
    /// </summary>
    public partial class App : Application
    {
    }
}
