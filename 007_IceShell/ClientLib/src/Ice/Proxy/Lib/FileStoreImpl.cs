/*
 * Stores a file's bytes on the server, getting back the Guid the service assigns, and later reads
 * the bytes back by that Guid.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.Contracts;

namespace Ice.Proxy.Lib
{
	/// <summary>
	/// Client proxy of the file store service.
	/// </summary>
	public class FileStoreImpl : ProxyBase<FileStoreSvcContract>
	{
		public FileStoreImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		public Guid Create(byte[] content, string fileName, string company, string tenantID, string description)
		{
			// The Guid comes from the service; keep it, since ReadBytes needs it to find the file
			// again.
			return this.Call("Create", service => service.Create(content, fileName, company, tenantID, description));
		}

		public byte[] ReadBytes(Guid fileID)
		{
			return this.Call("ReadBytes", service => service.ReadBytes(fileID));
		}
	}
}
