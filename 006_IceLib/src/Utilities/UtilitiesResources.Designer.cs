namespace Ice.Lib.Utilities
{
	using System.ComponentModel;

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class UtilitiesResources
	{
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal UtilitiesResources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ice.Lib.Utilities.UtilitiesResources", typeof(UtilitiesResources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string AskCredentialsNotSupported
		{
			get
			{
				return ResourceManager.GetString("AskCredentialsNotSupported", resourceCulture);
			}
		}

		internal static string Cancel
		{
			get
			{
				return ResourceManager.GetString("Cancel", resourceCulture);
			}
		}

		internal static string TestingForExistanceIsNotSupported
		{
			get
			{
				return ResourceManager.GetString("TestingForExistanceIsNotSupported", resourceCulture);
			}
		}

		internal static string UriNotSupported
		{
			get
			{
				return ResourceManager.GetString("UriNotSupported", resourceCulture);
			}
		}

		internal static string UsupportedUriScheme
		{
			get
			{
				return ResourceManager.GetString("UsupportedUriScheme", resourceCulture);
			}
		}

		internal static string WaitingMessage
		{
			get
			{
				return ResourceManager.GetString("WaitingMessage", resourceCulture);
			}
		}
	}
}
