/*
 * Code-behind for the tracing options view; it only loads the layout defined in XAML.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for TracingOptionsView.xaml
    /// </summary>
    public partial class TracingOptionsView : UserControl
    {
        public TracingOptionsView()
        {
            InitializeComponent();
        }
    }
}
