namespace IceShell.Apps.Settings
{
	/// <summary>
	/// Identifies how the user has chosen to view the EDD interface, in this instance as a dark theme or a light theme
	/// </summary>
	public enum EddThemes
	{
		/// <summary>
		/// Light is explicitly 0, so it is the default value.
		/// </summary>
		Light = 0,
		Dark
	}
}
