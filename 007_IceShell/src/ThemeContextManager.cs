/*
 * Holds one shared ThemeContext string, "default" unless set, as a dependency property on a single
 * instance built when the type is first used.
 */
using System.Windows;
namespace IceShell
{
    public class ThemeContextManager : DependencyObject
    {
        public static readonly DependencyProperty ThemeContextProperty =
            DependencyProperty.Register("ThemeContext", typeof(string), typeof(ThemeContextManager), new UIPropertyMetadata("default"));

        public string ThemeContext
        {
            get { return (string)GetValue(ThemeContextProperty); }
            set { SetValue(ThemeContextProperty, value); }
        }

        #region Singleton Code
        /// <summary>
        /// The instance is created once, by the static constructor, and cannot be replaced from
        /// outside the class.
        /// </summary>
        public static ThemeContextManager Instance { get; private set; }
        static ThemeContextManager()
        {
            Instance = new ThemeContextManager();
        }
        #endregion Singleton Code
    }
}
