using System;

namespace Ice.Core.OpenIdConnect
{
	/// <summary>
	/// Thrown when the user closes the identity provider's logon without logging on.
	/// </summary>
	public class LogonCanceledException : Exception
	{
		public LogonCanceledException()
			: base("The logon was canceled.")
		{
		}
	}
}
