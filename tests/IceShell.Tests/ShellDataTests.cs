using System.Drawing;
using System.Windows.Forms;

using Ice.BO;
using Ice.Lib.UI;
using IceShell.Apps.Layout;

using Xunit;

namespace IceShell.Tests
{
	/// <summary>
	/// Shell rules that need no server: layouts read from the server's layout rows, the window's
	/// place kept in the shell's settings.
	/// </summary>
	public class ShellDataTests
	{
		[Fact]
		public void AnEmptyLayoutDataset_GivesAnEmptyLayout()
		{
			Assert.True(ShellLayoutData.CreateFromShellLayoutDataset(new ShellLayoutDataSet()).IsEmpty);
		}

		[Fact]
		public void TheWindowsPlace_IsKeptInTheShellSettings_ForTheNextStart()
		{
			var settings = Properties.Settings.Default;
			using (var form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(30, 40, 320, 240) })
			{
				var positioner = MenuPositioner.Create(form);
				positioner.SetCurrentSizeAndLocation();
				positioner.SaveShellUserSettings(settings);
			}

			settings.Save();
			settings.Reload();
			using (var form = new Form())
			{
				MenuPositioner.Create(form).LoadShellUserSettings(settings);
				Assert.Equal(new Rectangle(30, 40, 320, 240), form.Bounds);
			}
		}
	}
}
