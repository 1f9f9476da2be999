namespace Ice.Lib.UI
{
	/// <summary>
	/// A shortcut to a program: where to run it (server, company, site) and which program.
	/// </summary>
	public class ShortcutInformation
	{
		public string AppServer { get; set; }

		public string Company { get; set; }

		public string Site { get; set; }

		/// <summary>
		/// The menu ID of the program.
		/// </summary>
		public string UIAppName { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// The shortcut file's XML (the values handed to the program).
		/// </summary>
		public string ShortcutXml { get; set; }
	}
}
