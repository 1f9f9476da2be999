/*
 * Builds a small fixed dialog from the current UserTracer settings. The two trace levels and the
 * file location are written back only when the user confirms with OK; Cancel or closing the dialog
 * leaves them as they were.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Brironix.ServiceModel.Trace.ClientTracing;

using Ice.Core;

namespace Ice.Lib
{
	/// <summary>
	/// The client's tracing options: the data trace of service calls and where it is written.
	/// </summary>
	public static class TracingOptions
	{
		public static void ShowTracingOptions(Form owner, Session session)
		{
			using (var form = new Form { Text = "Tracing Options", StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(420, 130), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false })
			{
				// The box is checked when the data trace level is anything but Off, so a level
				// such as Error or Info set elsewhere also shows as on.
				var enable = new CheckBox { Text = "Write a data trace of the service calls", Location = new Point(12, 12), Size = new Size(396, 22), Checked = UserTracer.DataTrace.Level != TraceLevel.Off };
				var returnData = new CheckBox { Text = "Include returned data", Location = new Point(12, 38), Size = new Size(396, 22), Checked = UserTracer.DataTraceReturnData.Level != TraceLevel.Off };
				var file = new TextBox { Location = new Point(12, 64), Size = new Size(396, 20), Text = UserTracer.UITraceFileLocation };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(252, 96), Size = new Size(75, 25) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 96), Size = new Size(75, 25) };
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				form.Controls.AddRange(new Control[] { enable, returnData, file, ok, cancel });

				if (form.ShowDialog(owner) == DialogResult.OK)
				{
					// Each box maps only to Verbose or Off, so an in-between level read when the
					// dialog opened becomes Verbose if it is confirmed with its box still checked.
					UserTracer.DataTrace.Level = enable.Checked ? TraceLevel.Verbose : TraceLevel.Off;
					UserTracer.DataTraceReturnData.Level = returnData.Checked ? TraceLevel.Verbose : TraceLevel.Off;
					UserTracer.UITraceFileLocation = file.Text;
				}
			}
		}
	}
}
