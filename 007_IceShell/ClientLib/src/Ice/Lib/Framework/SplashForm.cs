/*
 * Shows the configured splash image as a borderless, topmost, centred form and closes it on
 * request; the single static field makes a second Show do nothing until Close disposes the form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// The splash picture shown while the client logs on (the sysconfig's SplashImage).
	/// </summary>
	public static class SplashForm
	{
		private static Form form;

		public static void Show()
		{
			// With no image file nothing is shown, and a later Close finds null and returns.
			if (form != null || !File.Exists(AppSettingsHandler.SplashImage))
			{
				return;
			}

			var image = Image.FromFile(AppSettingsHandler.SplashImage);
			form = new Form
			{
				FormBorderStyle = FormBorderStyle.None,
				StartPosition = FormStartPosition.CenterScreen,
				ShowInTaskbar = false,
				ClientSize = image.Size,
				BackgroundImage = image,
				TopMost = true,
			};
			form.Show();
			// Refresh paints the picture at once.
			form.Refresh();
		}

		public static void Close()
		{
			if (form != null)
			{
				form.Close();
				form.Dispose();
				form = null;
			}
		}
	}
}
