/*
 * Holds one layout's identifier, tenant, system flag, security code and home-default flag. Only
 * LayoutID raises a change notification, and DisplayString appends the localized system-layout
 * label when SystemLayout is set.
 */
namespace IceShell.Apps.Adapters
{
	public class LayoutData : NotifyPropertyChangedBase
	{
		private string layoutID;

		public string DisplayString
		{
			get
			{
				if (SystemLayout)
				{
					return layoutID + " " + IceShell.Resources.Strings.SystemLayout;
				}
				return layoutID;
			}
		}

		public bool IsHomeDefault { get; set; }

		public string LayoutTenantID { get; }

		public string LayoutID
		{
			get
			{
				return layoutID;
			}
			set
			{
				RaiseAndSetIfChanged(ref layoutID, value, "LayoutID");
			}
		}

		public bool SystemLayout { get; }

		public string SecurityCode { get; set; }

		public LayoutData(string layoutID, string layoutTenantId, bool systemLayout, string securityCode, bool isHomeDefault)
		{
			// SystemLayout and LayoutTenantID are get-only, so only this constructor can set them.
			LayoutID = layoutID;
			LayoutTenantID = layoutTenantId;
			SystemLayout = systemLayout;
			SecurityCode = securityCode;
			IsHomeDefault = isHomeDefault;
		}
	}
}
