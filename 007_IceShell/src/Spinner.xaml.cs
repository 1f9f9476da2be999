/*
 * Code-behind for a spinner user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace IceShell
{
	public partial class Spinner : UserControl
	{
		public Spinner()
		{
			this.InitializeComponent();
		}
	}
}
