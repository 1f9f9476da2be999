/*
 * Makes sure a WPF Application exists and, only when this call creates it, merges the Generic.xaml
 * theme into its resources.
 */
using System;
using System.Windows;
using Infragistics.Controls.Menus;

namespace IceShell
{
    internal static class WpfResourceLoader
    {
        public static void EnsureResourcesLoaded()
        {
            if (System.Windows.Application.Current == null)
            {
                // Key of constructor is to force touch of resources dictionary.
                var app = new System.Windows.Application();

                // As the new application's first merged dictionary, this is the one ShellMenuForm
                // copies into its Shell.
                var dictionary2 = System.Windows.Application.LoadComponent(new Uri(UIHelper.Relative_AppURI + "Themes/Generic.xaml", UriKind.Relative)) as ResourceDictionary;
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(dictionary2);
            }
        }
    }
}
