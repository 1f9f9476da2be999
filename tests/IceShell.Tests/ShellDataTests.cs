using Ice.BO;
using IceShell.Apps.Layout;

using Xunit;

namespace IceShell.Tests
{
	/// <summary>
	/// Shell rules that need no server: layouts read from the server's layout rows.
	/// </summary>
	public class ShellDataTests
	{
		[Fact]
		public void AnEmptyLayoutDataset_GivesAnEmptyLayout()
		{
			Assert.True(ShellLayoutData.CreateFromShellLayoutDataset(new ShellLayoutDataSet()).IsEmpty);
		}
	}
}
