/*
 * Exposes the binding names and binding checks of Ice.Shared.Wcf.StandardBindings.BindingName
 * under the Brironix namespace, so code built against this class keeps compiling. Each constant
 * takes its text from the Ice member it names. Each method passes its argument straight to the Ice
 * method of the same name. Results therefore cannot drift between the two classes.
 */
using System;
using System.ServiceModel.Channels;
using Ice.Shared.Wcf.StandardBindings;

namespace Brironix.ServiceModel.Bindings
{

    [Obsolete("Use Ice.Shared.Wcf.StandardBindings.BindingName instead.")]
    public static class BindingName
    {
		/// <summary>
		/// nameof yields the identifier itself, so this value is "UsernameSslChannel" and is fixed
		/// at compile time. The constants below follow the same pattern, so renaming an Ice member
		/// breaks the build here rather than silently changing a value.
		/// </summary>
		public const string UsernameSslChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.UsernameSslChannel);
		public const string Windows = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.Windows);
		public const string UsernameWindowsChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.UsernameWindowsChannel);
		public const string TcpBinaryUsernameSslChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.TcpBinaryUsernameSslChannel);
		public const string TcpBinaryWindowsChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.TcpBinaryWindowsChannel);
		public const string TcpBinaryUsernameWindowsChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.TcpBinaryUsernameWindowsChannel);
		public const string HttpBinaryUsernameSslChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpBinaryUsernameSslChannel);
		public const string HttpsBinaryWindowsChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsBinaryWindowsChannel);
		public const string HttpsBinaryUsernameChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsBinaryUsernameChannel);
		public const string HttpsOffloadBinaryUserNameChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsOffloadBinaryUserNameChannel);
        public const string HttpsBinaryAzureChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsBinaryAzureChannel);
        public const string HttpsBinaryIdpChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsBinaryIdpChannel);
        public const string HttpsOffloadBinaryAzureChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsOffloadBinaryAzureChannel);
		public const string HttpsOffloadBinaryIdpChannel = nameof(Ice.Shared.Wcf.StandardBindings.BindingName.HttpsOffloadBinaryIdpChannel);

		/// <summary>
		/// The binding-name checks below have no logic of their own; every answer, including what a
		/// null or unlisted name gives, comes from the Ice method.
		/// </summary>
		[Obsolete("Use Ice.Security.Authentication.IsAzureAD() instead.")]
        public static bool IsAzure(string bindingName)
        {
			return Ice.Shared.Wcf.StandardBindings.BindingName.IsAzure(bindingName);
        }

		[Obsolete("Use Ice.Security.Authentication.IsWindows() instead.")]
		public static bool IsSingleSignOn(string bindingName)
		{
			return Ice.Shared.Wcf.StandardBindings.BindingName.IsSingleSignOn(bindingName);
		}

		[Obsolete("Use Ice.Security.Authentication.IsIdentityProvider() instead.")]
		public static bool IsIdP(string bindingName)
		{
			return Ice.Shared.Wcf.StandardBindings.BindingName.IsIdP(bindingName);
		}

		/// <summary>
		/// Unlike the three checks above, this forwarder and the two CustomBinding checks after it
		/// are not marked obsolete.
		/// </summary>
		public static bool IsSsl(string bindingName)
		{
			return Ice.Shared.Wcf.StandardBindings.BindingName.IsSsl(bindingName);
		}

		public static bool IsSslUsed(CustomBinding customBinding)
		{
			return Ice.Shared.Wcf.StandardBindings.BindingName.IsSslUsed(customBinding);
		}

		public static bool IsInsecureTransport(CustomBinding customBinding)
		{
			return Ice.Shared.Wcf.StandardBindings.BindingName.IsInsecureTransport(customBinding);
		}
	}
}
