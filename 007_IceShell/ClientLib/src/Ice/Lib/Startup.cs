using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Ice.BO;
using Ice.Core;
using Ice.Lib.Broadcast;
using Ice.Lib.Framework;

namespace Ice.Lib
{
	/// <summary>
	/// What runs when a session starts, and the start of program forms from menu rows. A menu
	/// row names its program in Arguments as "Namespace.FormType, Assembly" (assembly beside the
	/// client); the form takes the launch options in its constructor.
	/// </summary>
	public static class Startup
	{
		private const string ProcessCallFileName = "ProcessCall.txt";

		/// <summary>
		/// Prepares the first session before the menu shows: its language and plug-ins.
		/// </summary>
		public static void PreStart(Session session, bool isShell)
		{
			Translation.ChangeLanguage(session, session.LanguageID);
			SetupPlugins(session);
		}

		/// <summary>
		/// Prepares a further session (another company or server).
		/// </summary>
		public static void ReStart(Session session)
		{
			SetupPlugins(session);
			UpdateProcessCallFile(session);
		}

		/// <summary>
		/// Gives the session the product code plug-ins identify themselves with.
		/// </summary>
		public static void SetupPlugins(Session session)
		{
			session["ProductCode"] = session.ProductCode;
		}

		/// <summary>
		/// Writes where the current session works (server, company, site, user) for processes the
		/// client starts, in the user's temp folder.
		/// </summary>
		public static void UpdateProcessCallFile(Session session)
		{
			var path = Path.Combine(Path.GetTempPath(), "Lormevex", ProcessCallFileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, new[] { session.AppServer, session.CompanyID, session.PlantID, session.UserID });
		}

		/// <summary>
		/// The startup manager: opens the forms saved to open at startup.
		/// </summary>
		public static void Start(Session session, bool showStartupManager, bool autoStart)
		{
			var menu = session.MenuData;
			foreach (var menuID in StartupActiveFormsManager.GetSavedForms(session))
			{
				var row = MenuDSUtility.FindMenuID(menu, menuID);
				if (row != null)
				{
					LaunchUIApp(row, session);
				}
			}
		}

		public static void LaunchUIApp(MenuDataSet.MenuRow menuRow, Session session)
		{
			Form form;
			LaunchUIApp(menuRow, session, out form, null);
		}

		/// <summary>
		/// Opens the program form of menuRow in session; form is null when the program is not
		/// installed on this client.
		/// </summary>
		public static void LaunchUIApp(MenuDataSet.MenuRow menuRow, Session session, out Form uiForm, object launchFormOptions)
		{
			uiForm = null;
			var type = string.IsNullOrWhiteSpace(menuRow.Arguments) ? null : Type.GetType(menuRow.Arguments.Trim(), false);
			if (type == null || !typeof(Form).IsAssignableFrom(type))
			{
				LormevexMessageBox.Show(string.Format("The program of menu item {0} ({1}) is not installed on this client.", menuRow.MenuID, menuRow.MenuDesc));
				return;
			}

			var options = launchFormOptions as LaunchFormOptions ?? new LaunchFormOptions { Sender = new ILauncher(session) };
			uiForm = (Form)(type.GetConstructor(new[] { typeof(LaunchFormOptions) }) != null ? Activator.CreateInstance(type, options) : Activator.CreateInstance(type));

			var stackable = uiForm as IStackableForm;
			if (stackable != null)
			{
				var single = menuRow.Table.DataSet.Clone();
				single.Tables[0].LoadDataRow(menuRow.ItemArray, true);
				BroadcastClient.FormStacker.Add(new MenuRowIdentifier(session, (MenuDataSet)single), stackable);
			}

			uiForm.Tag = menuRow.MenuID;
			uiForm.Show();
		}
	}
}
