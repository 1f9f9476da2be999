using System;
using System.Windows.Forms;

using Ice.BO;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// A form the client keeps track of per session and menu item, so launching the item again
	/// brings the open form back.
	/// </summary>
	public interface IStackableForm
	{
		/// <summary>
		/// The name of the form's program (its type's full name).
		/// </summary>
		string WhoAmI { get; }
	}

	/// <summary>
	/// The base of the client's WinForms windows.
	/// </summary>
	public class LormevexForm : Form
	{
	}

	/// <summary>
	/// The base of the program forms the shell launches: a form asks the shell to navigate, to
	/// show a tool tip, or to start it again from another menu row.
	/// </summary>
	public class LormevexBaseForm : LormevexForm, IStackableForm
	{
		public event EventHandler<string> ShellNavigation;

		public event EventHandler<ShellShowTooltipArgs> ShowTooltip;

		public event EventHandler<RestartFormEventArgs> RestartForm;

		public virtual string WhoAmI
		{
			get { return this.GetType().FullName; }
		}

		/// <summary>
		/// Whether the shell's search may be shown over this form.
		/// </summary>
		public virtual bool CanShowSearchForShell()
		{
			return false;
		}

		/// <summary>
		/// Puts the focus back on the form's key field (the first control that takes focus).
		/// </summary>
		public void activateKeyControl(bool selectAll)
		{
			var control = this.GetNextControl(null, true);
			while (control != null && !control.CanFocus)
			{
				control = this.GetNextControl(control, true);
			}

			if (control != null)
			{
				control.Focus();
				if (selectAll && control is TextBoxBase)
				{
					((TextBoxBase)control).SelectAll();
				}
			}
		}
	}

	/// <summary>
	/// A tool tip a form asks the shell to show.
	/// </summary>
	public class ShellShowTooltipArgs : EventArgs
	{
		public ShellShowTooltipArgs(string text)
		{
			this.Text = text;
		}

		public string Text { get; }
	}

	public class RestartFormEventArgs : EventArgs
	{
		public RestartFormEventArgs(MenuDataSet.MenuRow menuRow)
		{
			this.MenuRow = menuRow;
		}

		public MenuDataSet.MenuRow MenuRow { get; }

		public bool Handled { get; set; }
	}
}
