namespace Ice
{
	using System.IO;
	using System.Runtime.Serialization;

	/// <summary>
	/// Used to reduce memory and cpu allocations during transfer of large binary data
	/// notes:
	/// 	- Brironix BAM+ uses IIS to host WCF services. 
	/// 	- IIS buffers requests as stream. 
	/// 	- IIS will read request stream to memory buffer
	/// 	- Service model will FIRST serialize entire request envelope to memory buffer (first memory buffer)
	/// 	- Service model will send the envelope data to IIS
	/// 	- IIS turns around and serializes the envelope to a separate memory buffer (second memory buffer) 
	/// 	- IIS will then send that data in separate chunks of approximately 32kb
	/// 	- The net result is that we end up with a 1200mb response message flooding the large object heap and existing requests will fail with memory exceptions
	/// To workaround this problem we bypass some of the of WCF serialization and serialize manually.
	/// </summary>
	[DataContract(Name = "SerializedIceTableset", Namespace = "http://brironix.com/SerializedIceTableset")]
	public class SerializedIceTableset
	{
		[DataMember]
		public byte[] Buffer;

		[DataMember]
		public Stream Stream;
	}
}
