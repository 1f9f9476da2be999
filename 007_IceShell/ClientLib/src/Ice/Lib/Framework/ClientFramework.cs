using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Ice.Core;
using Ice.Lib.UI;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The product's settings in the sysconfig.
	/// </summary>
	public static class LormevexConfigs
	{
		public static ProductSettings LormevexProductSettings { get; } = new ProductSettings();
	}

	public class ProductSettings
	{
		/// <summary>
		/// The value of option name in section (an element of the sysconfig); defaultValue when none.
		/// </summary>
		public string GetOption(string section, string name, string defaultValue)
		{
			return AppSettingsHandler.GetValueOfElement(section, name, defaultValue);
		}
	}

	/// <summary>
	/// Where the client's resource files are: its own folder.
	/// </summary>
	public static class LormevexString
	{
		public static string ResourcePath
		{
			get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
		}
	}

	/// <summary>
	/// Starts the program a shortcut names, with the shortcut's values.
	/// </summary>
	public static class LaunchShortcut
	{
		public static void LaunchShortcutXml(Session session, ShortcutInformation shortcut, ref Form uiForm)
		{
			var row = MenuDSUtility.FindMenuID(session.MenuData, shortcut.UIAppName);
			if (row == null)
			{
				LormevexMessageBox.ShowLocale("ThemeMenuNotFound", shortcut.UIAppName);
				uiForm = null;
				return;
			}

			Startup.LaunchUIApp(row, session, out uiForm, new LaunchFormOptions { Sender = new ILauncher(session), ValueIn = shortcut.ShortcutXml });
		}
	}

	/// <summary>
	/// Runs code on a control's thread.
	/// </summary>
	public static class ControlExtensions
	{
		/// <summary>
		/// Runs action on the thread that made control (at once when already on it).
		/// </summary>
		public static void SafeInvoke(this Control control, Action action)
		{
			if (control.InvokeRequired)
			{
				control.Invoke(action);
			}
			else
			{
				action();
			}
		}
	}

	/// <summary>
	/// What an attachment belongs to.
	/// </summary>
	public enum DocAssocType
	{
		DocType,
		Record,
	}

	/// <summary>
	/// Opens attachments with the program Windows has for their kind.
	/// </summary>
	public static class AttachmentHandler
	{
		/// <summary>
		/// Opens the attachment the server keeps under the number (its file comes from the file store).
		/// </summary>
		public static void LaunchAttachment(Session session, DocAssocType assocType, int attachmentNumber)
		{
			System.Data.DataSet found;
			using (var reader = WCFServiceSupport.CreateImpl<Ice.Proxy.Lib.BOReaderImpl>(session, Ice.Proxy.Lib.BOReaderImpl.UriPath))
			{
				found = reader.GetList("Ice:BO:Attachment", "XFileRefNum = " + attachmentNumber, "XFileName,FileID");
			}

			var row = found.Tables[0].Rows[0];
			var content = new FileStore(session).ReadBytes(new Guid(Convert.ToString(row["FileID"]))).File;
			Open(content, Convert.ToString(row["XFileName"]));
		}

		/// <summary>
		/// Opens an attachment the caller holds.
		/// </summary>
		public static void LaunchAttachment(ILaunch sender, DocAssocType assocType, byte[] content, string fileName)
		{
			Open(content, fileName);
		}

		private static void Open(byte[] content, string fileName)
		{
			var folder = Path.Combine(Path.GetTempPath(), "Lormevex", "Attachments");
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, Path.GetFileName(fileName));
			File.WriteAllBytes(path, content);
			Process.Start(path);
		}
	}
}
