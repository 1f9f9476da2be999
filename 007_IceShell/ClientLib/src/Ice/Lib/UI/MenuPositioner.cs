using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Ice.Lib.UI
{
	/// <summary>
	/// Keeps the menu window's place and size in the user's settings: the settings properties
	/// "ShellWindowBounds" (x,y,width,height) and "ShellWindowState", where the settings have them.
	/// </summary>
	public class MenuPositioner
	{
		private const string BoundsSetting = "ShellWindowBounds";
		private const string StateSetting = "ShellWindowState";

		private readonly Form form;
		private Rectangle bounds;
		private FormWindowState state;

		private MenuPositioner(Form form)
		{
			this.form = form;
			this.bounds = form.Bounds;
			this.state = form.WindowState;
		}

		public static MenuPositioner Create(Form form)
		{
			return new MenuPositioner(form);
		}

		/// <summary>
		/// Notes the window's place, size and state now (the normal bounds while it is maximized).
		/// </summary>
		public void SetCurrentSizeAndLocation()
		{
			this.state = this.form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : this.form.WindowState;
			this.bounds = this.form.WindowState == FormWindowState.Normal ? this.form.Bounds : this.form.RestoreBounds;
		}

		public void SaveShellUserSettings(ApplicationSettingsBase settings)
		{
			if (Has(settings, BoundsSetting))
			{
				settings[BoundsSetting] = string.Join(",", this.bounds.X, this.bounds.Y, this.bounds.Width, this.bounds.Height);
			}

			if (Has(settings, StateSetting))
			{
				settings[StateSetting] = this.state.ToString();
			}
		}

		/// <summary>
		/// Puts the window where the settings say, when that place is on a screen.
		/// </summary>
		public void LoadShellUserSettings(ApplicationSettingsBase settings)
		{
			if (Has(settings, BoundsSetting))
			{
				var parts = Convert.ToString(settings[BoundsSetting]).Split(',');
				int[] values = new int[4];
				bool parsed = parts.Length == 4;
				for (int i = 0; parsed && i < 4; i++)
				{
					parsed = int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]);
				}

				if (parsed)
				{
					var saved = new Rectangle(values[0], values[1], values[2], values[3]);
					if (saved.Width > 0 && saved.Height > 0 && Array.Exists(Screen.AllScreens, s => s.WorkingArea.IntersectsWith(saved)))
					{
						this.form.StartPosition = FormStartPosition.Manual;
						this.form.Bounds = this.bounds = saved;
					}
				}
			}

			FormWindowState savedState;
			if (Has(settings, StateSetting) && Enum.TryParse(Convert.ToString(settings[StateSetting]), out savedState) && savedState != FormWindowState.Minimized)
			{
				this.form.WindowState = this.state = savedState;
			}
		}

		private static bool Has(ApplicationSettingsBase settings, string name)
		{
			return settings != null && settings.Properties[name] != null;
		}
	}
}
