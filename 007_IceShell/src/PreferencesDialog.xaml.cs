/*
 * Code-behind for the preferences dialog; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace IceShell
{
	public partial class PreferencesDialog : UserControl
	{
		public PreferencesDialog()
		{
			InitializeComponent();
		}
	}
}
