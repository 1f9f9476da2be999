/*
 * Builds a fixed dialog titled with the session's product name. It shows the product name with
 * this assembly's version and, when asked, the session's user, server, company and site, and
 * closes with a single OK button.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Ice.Core;

namespace Ice.Lib
{
	/// <summary>
	/// The About box: product, client version and the session's user, server and company.
	/// </summary>
	public class About : Form
	{
		public About(Session session)
			: this(session, true)
		{
		}

		public About(Session session, bool showSessionDetails)
		{
			this.Text = "About " + session.ProductName;
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = this.MaximizeBox = false;
			// With details the client area is 170 high, else 90; the label takes that height minus
			// 56 (114 or 34) and OK sits at height minus 36 (134 or 54).
			this.ClientSize = new Size(400, showSessionDetails ? 170 : 90);

			var text = session.ProductName + " " + Assembly.GetExecutingAssembly().GetName().Version;
			if (showSessionDetails)
			{
				text += "\n\nUser: " + session.UserID + "\nServer: " + session.AppServer + "\nCompany: " + session.CompanyID + " " + session.CompanyName + "\nSite: " + session.PlantID;
			}

			var label = new Label { Text = text, Location = new Point(12, 12), Size = new Size(376, this.ClientSize.Height - 56) };
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(312, this.ClientSize.Height - 36), Size = new Size(76, 25) };
			this.AcceptButton = ok;
			this.Controls.AddRange(new Control[] { label, ok });
		}
	}
}
