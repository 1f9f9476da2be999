using System.Linq;
using System.Windows.Forms;

using Ice.Core;
using Ice.Lib.Broadcast;

namespace Ice.Lib.Framework
{
	public static class Common
	{
		/// <summary>
		/// Closes the program forms of every open session.
		/// </summary>
		public static void CloseAllForms()
		{
			foreach (var session in SessionCollection.Current.ToList())
			{
				CloseAllForms(session, false);
			}
		}

		/// <summary>
		/// Closes the program forms of session; with askUser a form may refuse (its closing is cancelled).
		/// </summary>
		public static void CloseAllForms(Session session, bool askUser)
		{
			foreach (var form in BroadcastClient.FormStacker.GetCachedForms(session).OfType<Form>())
			{
				if (!askUser)
				{
					form.FormClosing += (sender, e) => e.Cancel = false;
				}

				form.Close();
			}
		}
	}
}
