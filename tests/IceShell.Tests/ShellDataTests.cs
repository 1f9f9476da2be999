using System.IO;

using Ice.BO;
using IceShell.Apps.Home;
using IceShell.Apps.Layout;

using Xunit;

namespace IceShell.Tests
{
	/// <summary>
	/// Shell rules that need no server: files dropped on a tile group, layouts read from the
	/// server's layout rows.
	/// </summary>
	public class ShellDataTests
	{
		[Fact]
		public void AnEmptyLayoutDataset_GivesAnEmptyLayout()
		{
			Assert.True(ShellLayoutData.CreateFromShellLayoutDataset(new ShellLayoutDataSet()).IsEmpty);
		}

		[Fact]
		public void ADroppedInternetShortcut_GivesItsTitleAndAddress()
		{
			string file = Path.Combine(Path.GetTempPath(), "Shell Test Link.url");
			File.WriteAllText(file, "[InternetShortcut]\r\nURL=http://127.0.0.1/help\r\n");
			try
			{
				var link = new LinkFileInfo(file);
				Assert.Equal("Shell Test Link", link.Title);
				Assert.Equal("http://127.0.0.1/help", link.Path);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
