using System;
using System.Windows.Forms;

using Ice.Core;
using Ice.Lib.UI;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// Helpers of the client's forms.
	/// </summary>
	public static class FormFunctions
	{
		/// <summary>
		/// The menu's session cache, for forms that need the current session.
		/// </summary>
		public static SessionCache SessionCache { get; set; }

		/// <summary>
		/// Sizes the form to the working area of its screen.
		/// </summary>
		public static void SetToScreenSize(Form form)
		{
			var area = Screen.FromControl(form).WorkingArea;
			form.StartPosition = FormStartPosition.Manual;
			form.Bounds = area;
		}

		/// <summary>
		/// A long string kept on the server for the user (history, settings), read back whole.
		/// </summary>
		public static string GetDechunkedStringByIDWithCompany(Session session, string company, string productID, string typeCode, string key1, string key2, string key3)
		{
			using (var impl = WCFServiceSupport.CreateImpl<Ice.Proxy.BO.UserFileImpl>(session, Ice.Proxy.BO.UserFileImpl.UriPath))
			{
				return impl.GetUserString(Key(company, productID, typeCode, key1, key2, key3));
			}
		}

		internal static void SetChunkedStringByIDWithCompany(Session session, string company, string productID, string typeCode, string key1, string key2, string key3, string value)
		{
			using (var impl = WCFServiceSupport.CreateImpl<Ice.Proxy.BO.UserFileImpl>(session, Ice.Proxy.BO.UserFileImpl.UriPath))
			{
				impl.SetUserString(Key(company, productID, typeCode, key1, key2, key3), value);
			}
		}

		private static string Key(params string[] parts)
		{
			return string.Join("|", parts);
		}
	}
}
