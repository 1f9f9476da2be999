/*
 * A fixed dialog of check boxes laid out in code: three general options in a column, and five
 * status bar items in a group box below them. Initialize must be called with the user's row before
 * the status bar setup or the dialog is shown, because both of those read or write that row. OK
 * copies every box except Clear history back into the row and closes the dialog with OK; Cancel
 * leaves the row untouched.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Ice.BO;
using Ice.Core;
using Ice.Lib.Framework;
using Ice.Proxy.BO;

namespace Ice.Lib.UI
{
	/// <summary>
	/// The user's menu preferences: save settings on exit, tips at startup, the status bar items,
	/// and clearing the history. OK writes the choices to the user's row.
	/// </summary>
	public class PreferencesForm : Form
	{
		private readonly CheckBox saveSettings = new CheckBox { Text = "Save settings on exit" };
		private readonly CheckBox dispTips = new CheckBox { Text = "Show tips at startup" };
		/// <summary>
		/// Save does not store this box in the row, so callers read it through ClearHistory after
		/// the dialog closes.
		/// </summary>
		private readonly CheckBox clearHistory = new CheckBox { Text = "Clear history" };
		private readonly CheckBox language = new CheckBox { Text = "Language" };
		private readonly CheckBox server = new CheckBox { Text = "Server" };
		private readonly CheckBox user = new CheckBox { Text = "User" };
		private readonly CheckBox workstation = new CheckBox { Text = "Workstation" };
		private readonly CheckBox solution = new CheckBox { Text = "Solution" };
		private UserFileDataSet.UserFileRow userRow;

		public PreferencesForm()
		{
			this.Text = "Preferences";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = this.MaximizeBox = false;
			this.ClientSize = new Size(300, 300);

			// Each of the three boxes sits 26 pixels below the last, starting at 12, so y ends at
			// 90 and the group box starts at 94.
			int y = 12;
			foreach (var box in new[] { this.saveSettings, this.dispTips, this.clearHistory })
			{
				box.SetBounds(12, y, 270, 22);
				y += 26;
			}

			var statusBar = new GroupBox { Text = "Status bar", Location = new Point(12, y + 4), Size = new Size(276, 150) };
			int x = 10, row = 20;
			// These positions are relative to the group box. Five boxes 24 pixels apart, starting
			// at 20, put the last one at 116, inside the box's 150-pixel height.
			foreach (var box in new[] { this.language, this.server, this.user, this.workstation, this.solution })
			{
				box.SetBounds(x, row, 250, 22);
				row += 24;
				statusBar.Controls.Add(box);
			}

			var ok = new Button { Text = "OK", Location = new Point(132, 266), Size = new Size(75, 25) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(213, 266), Size = new Size(75, 25) };
			// OK has no DialogResult of its own. Save sets it after copying the values, and that
			// is what closes the modal dialog.
			ok.Click += (sender, e) => this.Save();
			this.AcceptButton = ok;
			this.CancelButton = cancel;
			this.Controls.AddRange(new Control[] { this.saveSettings, this.dispTips, this.clearHistory, statusBar, ok, cancel });
		}

		/// <summary>
		/// True when the user asked for the history to be cleared.
		/// </summary>
		public bool ClearHistory
		{
			get { return this.clearHistory.Checked; }
		}

		public void Initialize(Session session, UserFileDataSet.UserFileRow userRow, MenuTabImpl menuTabBO, MenuDataSet menus, SessionData sessionData)
		{
			// Keeps the row for the status bar setup and for Save. The save-settings box is
			// disabled when the row does not allow that setting to change.
			this.userRow = userRow;
			this.saveSettings.Checked = userRow.SaveSettings;
			this.saveSettings.Enabled = userRow.CanChangeSaveSettings;
			this.dispTips.Checked = userRow.DispTips;
		}

		/// <summary>
		/// Offers only the status bar items that can be shown, checked as they are shown now.
		/// </summary>
		public void InitializeStatusBarCheckBoxes(StatusPanelItemVisibilityDeterminer determiner)
		{
			this.language.Checked = determiner.ShowLanguage;
			this.server.Checked = determiner.ShowServer;
			this.user.Checked = determiner.ShowUserId;
			// Language, server and user follow the determiner, while workstation and solution come
			// straight from the stored row.
			this.workstation.Checked = this.userRow.ViewStatusPanelWorkstationID;
			this.solution.Checked = this.userRow.ViewStatusPanelSolutionID;
		}

		private void Save()
		{
			this.userRow.SaveSettings = this.saveSettings.Checked;
			this.userRow.DispTips = this.dispTips.Checked;
			this.userRow.ViewStatusPanelLanguage = this.language.Checked;
			this.userRow.ViewStatusPanelServer = this.server.Checked;
			this.userRow.ViewStatusPanelUserID = this.user.Checked;
			this.userRow.ViewStatusPanelWorkstationID = this.workstation.Checked;
			this.userRow.ViewStatusPanelSolutionID = this.solution.Checked;
			this.DialogResult = DialogResult.OK;
		}
	}
}
