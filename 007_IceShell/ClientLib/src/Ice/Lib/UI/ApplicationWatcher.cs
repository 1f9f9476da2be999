using System;
using System.Windows.Forms;

namespace Ice.Lib.UI
{
	/// <summary>
	/// Runs the client's message loop and reports what escapes it.
	/// </summary>
	public class ApplicationWatcher
	{
		private static readonly ApplicationWatcher current = new ApplicationWatcher();

		public static ApplicationWatcher Current
		{
			get { return current; }
		}

		/// <summary>
		/// Runs the message loop of context until its main form closes; an exception on the UI
		/// thread is shown and the loop goes on.
		/// </summary>
		public void StartApplication(ApplicationContext context)
		{
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			System.Threading.ThreadExceptionEventHandler handler = (sender, e) => ExceptionBox.Show(e.Exception);
			Application.ThreadException += handler;
			try
			{
				Application.Run(context);
			}
			finally
			{
				Application.ThreadException -= handler;
			}
		}
	}
}
