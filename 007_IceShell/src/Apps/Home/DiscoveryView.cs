/*
 * Serializable data contract describing a view: its id, name, description, owner userID, and
 * whether it is shared.
 */
using System.Runtime.Serialization;

namespace IceShell.Apps.Home
{
	[DataContract]
	public class DiscoveryView
	{
		[DataMember]
		public object userID { get; set; }
		[DataMember]
		public bool shared { get; set; }
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public string description { get; set; }
		[DataMember]
		public string id { get; set; }
	}
}
