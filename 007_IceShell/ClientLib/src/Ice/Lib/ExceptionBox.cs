/*
 * Shows an exception in a modal dialog. Show traces the exception, then the dialog puts the
 * caller's text above the exception message, and a Details button toggles a hidden box with the
 * full exception text, resizing the window to fit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ice.Lib
{
	/// <summary>
	/// Shows an exception: its message, and its details on request.
	/// </summary>
	public class ExceptionBox : Form
	{
		private readonly Label messageLabel = new Label();
		private readonly TextBox detailsBox = new TextBox();
		private readonly Button okButton = new Button();
		private readonly Button detailsButton = new Button();

		private ExceptionBox(Exception ex, string text)
		{
			this.Text = ClientStrings.Get("ErrorCaption");
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize = new Size(480, 140);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = this.MaximizeBox = false;

			this.messageLabel.SetBounds(12, 12, 456, 80);
			// With text "Save failed" the label reads "Save failed", a blank line, then the
			// exception message; null or empty text leaves just the message.
			this.messageLabel.Text = string.IsNullOrEmpty(text) ? ex.Message : text + Environment.NewLine + Environment.NewLine + ex.Message;

			// At y 140 the box lies just below the collapsed 140-high client area, so it stays out
			// of view until the window grows to 352 (140 + 200 + 12).
			this.detailsBox.SetBounds(12, 140, 456, 200);
			this.detailsBox.Multiline = true;
			this.detailsBox.ReadOnly = true;
			this.detailsBox.ScrollBars = ScrollBars.Both;
			this.detailsBox.Text = ex.ToString();
			this.detailsBox.Visible = false;

			this.detailsButton.SetBounds(300, 104, 80, 25);
			this.detailsButton.Text = "Details";
			this.detailsButton.Click += (sender, e) =>
			{
				this.detailsBox.Visible = !this.detailsBox.Visible;
				this.ClientSize = new Size(480, this.detailsBox.Visible ? 352 : 140);
			};

			this.okButton.SetBounds(388, 104, 80, 25);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.AcceptButton = this.okButton;

			this.Controls.AddRange(new Control[] { this.messageLabel, this.detailsButton, this.okButton, this.detailsBox });
		}

		public static void Show(Exception ex)
		{
			Show(ex, null);
		}

		public static void Show(Exception ex, string text)
		{
			// A null exception is neither traced nor shown.
			if (ex == null)
			{
				return;
			}

			TraceProvider.TraceCatchException(ex);
			// A form shown with ShowDialog is not disposed on close, so the using block frees it.
			using (var box = new ExceptionBox(ex, text))
			{
				box.ShowDialog();
			}
		}

		/// <summary>
		/// Shows the exception under the text of the string ID.
		/// </summary>
		public static void ShowLocale(Exception ex, string textID)
		{
			Show(ex, ClientStrings.Get(textID));
		}
	}
}
