using System;
using System.Linq;

using Ice.BO;
using Ice.Core;

namespace Ice.Lib.Framework.Bridge.Launch
{
	/// <summary>
	/// What a web page sends to start a program: the menu item and where to run it, with the
	/// values to hand to the form.
	/// </summary>
	public class LaunchAppArgs
	{
		public string menuId { get; set; }

		public string companyId { get; set; }

		public string site { get; set; }

		public string appServer { get; set; }

		public string valueIn { get; set; }

		public object launchOptions { get; set; }
	}

	public interface ILaunchProvider
	{
		/// <summary>
		/// Starts the program of a menu item the shell's menu does not hold.
		/// </summary>
		void LaunchApp(LaunchAppArgs args);

		LaunchFormOptions GetLaunchFormOptionsFromArgs(LaunchAppArgs args);
	}

	/// <summary>
	/// Starts programs for a session.
	/// </summary>
	public class SessionLaunchProvider : ILaunchProvider
	{
		private readonly Session session;

		public SessionLaunchProvider(Session session)
		{
			this.session = session;
		}

		public void LaunchApp(LaunchAppArgs args)
		{
			var row = MenuDSUtility.FindMenuID(this.session.MenuData, args.menuId);
			if (row == null)
			{
				LormevexMessageBox.ShowLocale("ThemeMenuNotFound", args.menuId);
				return;
			}

			Startup.LaunchUIApp(row, this.session);
		}

		public LaunchFormOptions GetLaunchFormOptionsFromArgs(LaunchAppArgs args)
		{
			return new LaunchFormOptions
			{
				Sender = new ILauncher(this.session),
				ValueIn = args.valueIn,
				ContextValue = args.launchOptions,
			};
		}
	}
}
