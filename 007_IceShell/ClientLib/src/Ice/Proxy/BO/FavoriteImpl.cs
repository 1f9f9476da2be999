/*
 * Fetches pages of favourite folders and items, fills new folder and item rows into the caller's
 * FavoriteDataSet, and saves changes, each as one Call through the base class. Where the service
 * hands a DataSet back, Refill writes it into the caller's own object, so references the caller
 * holds stay usable.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Ice.BO;
using Ice.Contracts;

namespace Ice.Proxy.BO
{
	/// <summary>
	/// Client proxy of the favourites service.
	/// </summary>
	public class FavoriteImpl : ProxyBase<FavoriteSvcContract>
	{
		public FavoriteImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}
		public FavoriteDataSet GetRows(string whereClauseFavFolder, string whereClauseFavItems, int pageSize, int absolutePage, out bool morePages)
		{
			// A lambda may not capture an out parameter, so the flag is caught in this local and
			// copied out once the call has returned.
			bool more = false;
			var ds = this.Call("GetRows", service => service.GetRows(whereClauseFavFolder, whereClauseFavItems, pageSize, absolutePage, out more));
			morePages = more;
			return ds;
		}

		public void GetNewFavFolder(FavoriteDataSet ds, string userID)
		{
			// The rows the service adds come back in a returned DataSet and are merged into ds
			// rather than replacing it.
			Refill(ds, this.Call("GetNewFavFolder", service => service.GetNewFavFolder(ds, userID)));
		}

		public void GetNewFavItems(FavoriteDataSet ds, string userID, int folderSeq)
		{
			Refill(ds, this.Call("GetNewFavItems", service => service.GetNewFavItems(ds, userID, folderSeq)));
		}

		public void Update(FavoriteDataSet ds)
		{
			Refill(ds, this.Call("Update", service => service.Update(ds)));
		}

		public void UpdateExt(UpdExtFavoriteDataSet ds, bool continueProcessingOnError, bool rollbackParentOnChildError, out bool errorsOccurred)
		{
			// As in GetRows, the errors flag passes through a local because the lambda cannot
			// write errorsOccurred directly.
			bool errors = false;
			this.Call("UpdateExt", service => service.UpdateExt(ds, continueProcessingOnError, rollbackParentOnChildError, out errors));
			errorsOccurred = errors;
		}
	}
}
