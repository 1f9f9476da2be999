/*
 * Asks for the old password and the new one twice, all masked. OK checks that the two new entries
 * match, changes the password through the server's user file service, tells the session the new
 * password and closes with OK; any failure shows an ExceptionBox and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Ice.Core;
using Ice.Proxy.BO;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// Changes the user's password on the server: old password, new password twice.
	/// </summary>
	public class ChangePasswordForm : Form
	{
		private readonly Session session;
		private readonly string userID;
		private readonly TextBox oldPassword = new TextBox { UseSystemPasswordChar = true };
		private readonly TextBox newPassword = new TextBox { UseSystemPasswordChar = true };
		private readonly TextBox confirmPassword = new TextBox { UseSystemPasswordChar = true };

		public ChangePasswordForm(Session session, string userID)
		{
			this.session = session;
			this.userID = userID;
			this.Text = "Change Password";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = this.MaximizeBox = false;
			this.ClientSize = new Size(320, 150);

			int y = 12;
			// Rows sit at y 12, 42 and 72; each label is 3 lower to line up with its box's text.
			foreach (var pair in new[] { Tuple.Create("Old password", this.oldPassword), Tuple.Create("New password", this.newPassword), Tuple.Create("Confirm password", this.confirmPassword) })
			{
				this.Controls.Add(new Label { Text = pair.Item1, Location = new Point(12, y + 3), Size = new Size(110, 20) });
				pair.Item2.SetBounds(130, y, 178, 20);
				this.Controls.Add(pair.Item2);
				y += 30;
			}

			// OK has no DialogResult, so a failed check keeps the form open; Ok_Click sets it only
			// on success.
			var ok = new Button { Text = "OK", Location = new Point(152, 112), Size = new Size(75, 25) };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 112), Size = new Size(75, 25) };
			ok.Click += this.Ok_Click;
			this.AcceptButton = ok;
			this.CancelButton = cancel;
			this.Controls.AddRange(new Control[] { ok, cancel });
		}

		private void Ok_Click(object sender, EventArgs e)
		{
			// A mismatch stops before any server call; only the server checks the old password.
			if (this.newPassword.Text != this.confirmPassword.Text)
			{
				LormevexMessageBox.Show("The new passwords do not match.");
				return;
			}

			try
			{
				using (var impl = WCFServiceSupport.CreateImpl<UserFileImpl>(this.session, UserFileImpl.UriPath))
				{
					impl.ChangePassword(this.userID, this.oldPassword.Text, this.newPassword.Text);
				}

				// Runs only after the server accepted the change, so a rejected change leaves the
				// session's password as it was.
				this.session.PasswordChanged(this.newPassword.Text);
				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ExceptionBox.Show(ex);
			}
		}
	}
}
