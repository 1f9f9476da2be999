namespace Ice.Lib
{
	/// <summary>
	/// Utility class.
	/// </summary>
	public static class LaunchMenuDeterminer
	{
		/// <summary>
		/// Used to put all of the logic that determines which menu executable to launch in one location.
		/// </summary>
		/// <param name="launchType">The type of menu being launched.</param>
		/// <param name="isShortcutFile">Whether this is a shortcut. Uses this to determine which menu to display.</param>
		/// <param name="assemblyFileName">The file name of the assembly containing the class to launch.</param>
		/// <param name="launchClassName">The name of the class to launch.</param>
		public static void DetermineMenuToLaunch(LaunchType launchType, bool isShortcutFile, out string assemblyFileName, out string launchClassName)
		{
			// A shortcut file always opens the main menu, whatever launch type was requested.
			if (isShortcutFile)
			{
				launchType = LaunchType.MainMenu;
			}

			switch (launchType)
			{
				case LaunchType.DashBoard:
					assemblyFileName = "Ice.UI.Dashboard.dll";
					launchClassName = "Ice.UI.Dashboard.Dashboard";
					break;

				case LaunchType.MESMenu:
					assemblyFileName = "Erp.Menu.Mes.dll";
					launchClassName = "Ice.UI.App.Launch";
					break;

				case LaunchType.HandHeld:
					assemblyFileName = "Erp.Menu.Handheld.dll";
					launchClassName = "Ice.Lib.App.Launch";
					break;

				case LaunchType.ServiceDesigner:
					assemblyFileName = "Ice.Tool.ServiceDesigner.dll";
					launchClassName = "Ice.UI.App.Launch";
					break;

				case LaunchType.MainMenu:
					assemblyFileName = "Ice.Menu.Main.dll";
					launchClassName = "Ice.Lib.UI.App.Launch";
					break;

				// Shell, KineticHome and any unlisted launch type all start IceShell.
				default:
					assemblyFileName = "IceShell.dll";
					launchClassName = "Ice.Lib.UI.App.IceShellLaunch";
					break;
			}
		}
	}
}
