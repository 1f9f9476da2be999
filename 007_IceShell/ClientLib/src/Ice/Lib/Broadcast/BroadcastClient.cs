using System;
using System.Collections.Generic;
using System.Linq;

using Ice.BO;
using Ice.Core;
using Ice.Lib.Framework;

namespace Ice.Lib.Broadcast
{
	/// <summary>
	/// Shares the client's open program forms between the windows of the process.
	/// </summary>
	public static class BroadcastClient
	{
		public static FormStacker FormStacker { get; } = new FormStacker();
	}

	/// <summary>
	/// The program forms open per session and menu item.
	/// </summary>
	public class FormStacker
	{
		private readonly List<KeyValuePair<MenuRowIdentifier, IStackableForm>> forms = new List<KeyValuePair<MenuRowIdentifier, IStackableForm>>();

		/// <summary>
		/// Keeps form as the open form of its menu item until it closes.
		/// </summary>
		public void Add(MenuRowIdentifier identifier, IStackableForm form)
		{
			lock (this.forms)
			{
				this.forms.Add(new KeyValuePair<MenuRowIdentifier, IStackableForm>(identifier, form));
			}

			var winForm = form as System.Windows.Forms.Form;
			if (winForm != null)
			{
				winForm.FormClosed += (sender, e) =>
				{
					lock (this.forms)
					{
						this.forms.RemoveAll(p => ReferenceEquals(p.Value, form));
					}
				};
			}
		}

		/// <summary>
		/// The open form of the menu item in the session, or null.
		/// </summary>
		public IStackableForm GetCachedForm(object session, MenuRowIdentifier identifier)
		{
			lock (this.forms)
			{
				return this.forms.Where(p => ReferenceEquals(p.Key.Session, session) && p.Key.Equals(identifier)).Select(p => p.Value).FirstOrDefault();
			}
		}

		/// <summary>
		/// The forms open in the session.
		/// </summary>
		public IStackableForm[] GetCachedForms(object session)
		{
			lock (this.forms)
			{
				return this.forms.Where(p => ReferenceEquals(p.Key.Session, session)).Select(p => p.Value).ToArray();
			}
		}
	}

	/// <summary>
	/// A menu item of a session: the session and the menu row's company and menu ID.
	/// </summary>
	public class MenuRowIdentifier : IEquatable<MenuRowIdentifier>
	{
		public MenuRowIdentifier(Session session, MenuDataSet menuDS)
		{
			this.Session = session;
			var row = menuDS.Menu.Count > 0 ? menuDS.Menu[0] : null;
			this.Company = row?.Company ?? string.Empty;
			this.MenuID = row?.MenuID ?? string.Empty;
		}

		public Session Session { get; }

		public string Company { get; }

		public string MenuID { get; }

		public bool Equals(MenuRowIdentifier other)
		{
			return other != null && ReferenceEquals(this.Session, other.Session)
				&& string.Equals(this.Company, other.Company, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(this.MenuID, other.MenuID, StringComparison.OrdinalIgnoreCase);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as MenuRowIdentifier);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(this.MenuID);
		}
	}
}
