/*
 * Shows one fixed tip for each dialog created, taking the tips in turn in list order.
 */
using System.Drawing;
using System.Windows.Forms;

using Ice.Core;

namespace Ice.Lib.UI
{
	/// <summary>
	/// The tip of the day, one of the client's tips in turn.
	/// </summary>
	public class TipDialog : Form
	{
		private static readonly string[] tips =
		{
			"Add a program to your favourites from its menu item to start it from the home page.",
			"Change company or site from the status bar without logging on again.",
			"Publish your home page layout so others can load it.",
		};

		/// <summary>
		/// Shared by every dialog and only ever incremented, so the tips follow one another across
		/// openings within the same process.
		/// </summary>
		private static int next;

		public TipDialog(Session session)
		{
			this.Text = "Tip of the Day";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ClientSize = new Size(360, 120);

			// The modulo wraps the counter: with three tips, the fourth dialog (next is 3) shows
			// the first tip again.
			var tip = new Label { Text = tips[next++ % tips.Length], Location = new Point(12, 12), Size = new Size(336, 64) };
			var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(273, 86), Size = new Size(75, 25) };
			this.AcceptButton = close;
			this.Controls.AddRange(new Control[] { tip, close });
		}
	}
}
