/*
 * Serializable user record with an id and a user name.
 */
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace IceShell.Apps.Home
{
	[DataContract]
	public class DiscoveryViewUser
	{
		[DataMember]
		public string id { get; set; }
		[DataMember]
		public string userName { get; set; }

		/// <summary>
		/// Lacking DataMember, this is left out of serialization.
		/// </summary>
		public ObservableCollection<string> Claims { get; set; }
	}
}
