namespace Ice.Lib
{
	/// <summary>
	/// The sections of the sysconfig file; General is its appSettings element, the others are
	/// elements of their own name.
	/// </summary>
	public enum AppSettingsSections
	{
		General,
		Application,
		MENU,
		EpiloggingPreferences,
	}
}
