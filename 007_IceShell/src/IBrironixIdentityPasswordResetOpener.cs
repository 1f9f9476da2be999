/*
 * Decides whether a password reset option is visible, supplies its URI, opens the reset form at
 * that URI, and returns the external identity.
 */
using System;

namespace IceShell
{
	internal interface IBrironixIdentityPasswordResetOpener
	{
		bool GetResetBrironixIdentityVisibility();
		Uri GetBrironixIdentityUri();
		void OpenBrironixIdentityResetForm(Uri brironixIdentityUri);
		string GetExternalIdentity();
	}
}
