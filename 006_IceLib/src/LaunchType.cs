namespace Ice.Lib
{
	/// <summary>
	/// The kind of menu the client is launched into, chosen on the command line; the default
	/// (no launch argument) starts the shell.
	/// </summary>
	public enum LaunchType
	{
		Shell = 0,
		MainMenu,
		DashBoard,
		HandHeld,
		MESMenu,
		ServiceDesigner,
		KineticHome,
		ForcedClassicMode,
		ForcedWebMode,
		HspLaunch,
	}
}
