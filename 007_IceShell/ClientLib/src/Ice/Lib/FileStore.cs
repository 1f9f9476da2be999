using System;

using Ice.Core;
using Ice.Lib.Framework;
using Ice.Proxy.Lib;

namespace Ice.Lib
{
	/// <summary>
	/// Files kept on the application server (images of home page tiles, logos).
	/// </summary>
	public interface IFileStore
	{
		/// <summary>
		/// Keeps the file and returns its id.
		/// </summary>
		Guid Create(byte[] content, string fileName, string company, string tenantID, string description);

		/// <summary>
		/// The file kept under the id.
		/// </summary>
		StoredFile ReadBytes(Guid fileID);
	}

	/// <summary>
	/// A file read from the file store.
	/// </summary>
	public class StoredFile
	{
		public StoredFile(byte[] file)
		{
			this.File = file;
		}

		public byte[] File { get; }
	}

	/// <summary>
	/// The server's file store for a session.
	/// </summary>
	public class FileStore : IFileStore
	{
		private readonly Session session;

		public FileStore(Session session)
		{
			this.session = session;
		}

		public Guid Create(byte[] content, string fileName, string company, string tenantID, string description)
		{
			using (var impl = WCFServiceSupport.CreateImpl<FileStoreImpl>(this.session, FileStoreImpl.UriPath))
			{
				return impl.Create(content, fileName, company, tenantID, description);
			}
		}

		public StoredFile ReadBytes(Guid fileID)
		{
			using (var impl = WCFServiceSupport.CreateImpl<FileStoreImpl>(this.session, FileStoreImpl.UriPath))
			{
				return new StoredFile(impl.ReadBytes(fileID));
			}
		}
	}
}
