/*
 * Shows a MessageBox right-aligned with right-to-left reading when the owner control is
 * right-to-left or, without a Control owner, when the current UI culture is. The two short
 * overloads pass no owner, the first button as default and no options, so their direction comes
 * from the culture alone.
 */
namespace Ice.Lib.Utilities
{
	using System.Globalization;
	using System.Windows.Forms;

	/// <summary>
	/// Class that contains code to make MessageBox support RTL languages.
	/// </summary>
	public static class RtlAwareMessageBox
	{
		/// <inheritdoc cref="MessageBox.Show(string, string)" />
		public static DialogResult Show(string text, string caption)
		{
			return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, 0);
		}

		/// <inheritdoc cref="MessageBox.Show(string, string, MessageBoxButtons, MessageBoxIcon)" />
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1, 0);
		}

		/// <inheritdoc cref="MessageBox.Show(IWin32Window, string, string, MessageBoxButtons, MessageBoxIcon, MessageBoxDefaultButton, MessageBoxOptions)" />
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
		{
			if (IsRightToLeft(owner))
			{
				// The RTL flags are OR-ed in, so any options the caller passed are kept.
				options |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
			}

			return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
		}

		private static bool IsRightToLeft(IWin32Window owner)
		{
			// A null owner or one that is not a Control falls through to the culture check.
			Control control = owner as Control;
			if (control != null)
			{
				return control.RightToLeft == RightToLeft.Yes;
			}

			return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
		}
	}
}
