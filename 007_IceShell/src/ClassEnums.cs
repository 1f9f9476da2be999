namespace IceShell
{
	using Ice.Core;
	using System.Windows;
	using IceShell.Apps.Controls;
	using IceShell.Apps.MainMenu.TreeView;
	using Ice.BO;

	/// <summary>
	/// MenuType is an enumerated type used to specify the type of menu option.
	/// </summary>
	internal enum MenuType
	{
		/// <summary>
		/// Folder nodes hold other entries, and Item nodes are the ones that can be launched.
		/// </summary>
		Folder,
		Item
	}

	/// <summary>
	/// OptionTypes is a structure consisting of constants used to specify
	/// the action to perform when selecting a menu program option.
	/// </summary>
	internal struct OptionTypes
	{
		/// <summary>
		/// Specifies a folder.
		/// </summary>
		public const string Folder = "S";
		/// <summary>
		/// Specifies a report.
		/// </summary>
		public const string Report = "B";
	}

	/// <summary>
	/// ItemType is a structure consisting of constants used to specify
	/// the type of option to evaluate after selecting a menu program option.
	/// </summary>
	internal struct ItemType
	{
		/// <summary>
		/// Process specified in the Added Program Menu maintenance.
		/// </summary>
		public const string Menu = "MfgSysProgram";
		/// <summary>
		/// Specifies to launch an Win App.
		/// </summary>
		public const string Exe = "WindowsExecutable";
	}

	/// <summary>
	/// Kinds of form, grouped by the role each form plays in the system.
	/// </summary>
	public enum LormevexFormType
	{
		Maintenance,
		Process,
		Report,
		Tracker,
		General,
		Url
	}

	/// <summary>
	/// External applications the shell can open content in.
	/// </summary>
	public enum WinAppType
	{
		IE,
		Word,
		Excel,
		Adobe
	}

	/// <summary>
	/// Members for objects that react to clicks and that tell a drag apart from a scroll inside an
	/// inner scroller.
	/// </summary>
	internal interface IClickableObject
	{
		void Click(System.Windows.Input.InputEventArgs e);
		bool IsDraggable();
		bool HasInnerScroller();
		bool IsInnerScroller(System.Windows.Controls.ScrollViewer scroller);
	}
}
