using System.Windows.Forms;

namespace Ice.Lib
{
	/// <summary>
	/// The client's message box: the product's caption by default, texts by string ID for the
	/// ShowLocale variants.
	/// </summary>
	public static class LormevexMessageBox
	{
		public static DialogResult Show(string text)
		{
			return Show(text, ClientStrings.Get("ProductCaption"));
		}

		public static DialogResult Show(string text, string caption)
		{
			return Show(text, caption, MessageBoxButtons.OK);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
		{
			return Show(text, caption, buttons, MessageBoxIcon.None);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}

		/// <summary>
		/// Shows the text of the string ID, formatted with the arguments.
		/// </summary>
		public static DialogResult ShowLocale(string textID, params object[] args)
		{
			return Show(ClientStrings.Format(textID, args));
		}

		/// <summary>
		/// Shows the text and caption of the string IDs.
		/// </summary>
		public static DialogResult ShowLocale(string textID, string captionID, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(ClientStrings.Get(textID), ClientStrings.Get(captionID), buttons, icon);
		}
	}
}
