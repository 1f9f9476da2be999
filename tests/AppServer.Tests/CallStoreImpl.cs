using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Brironix.ServiceModel.Channels;

using Ice.Contracts;

namespace AppServer.Tests
{
	/// <summary>
	/// Client proxy of the stand-in's generic service, written as the client library's proxies are.
	/// </summary>
	public class CallStoreImpl : ImplBase<CallStoreSvcContract>
	{
		public CallStoreImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		public void Put(string key, string value)
		{
			this.Call("Put", "System.Void", service =>
			{
				service.Put(key, value);
				return true;
			});
		}

		public string Get(string key)
		{
			return this.Call("Get", "System.String", service => service.Get(key));
		}

		private TResult Call<TResult>(string methodName, string returnTypeStr, Func<CallStoreSvcContract, TResult> call)
		{
			this.HandleContractInitCall(true);
			this.RetryCount = this.OperationRetryCount;

			TResult result = default(TResult);
			bool again;
			do
			{
				again = false;
				try
				{
					var service = this.HandleContractBeforeCall();
					result = call(service);
					again = !this.HandleContractAfterCall(true);
				}
				catch (Exception ex)
				{
					if (this.ShouldRethrowNonRetryableException(ex))
					{
						throw;
					}

					this.HandlePrepareForRetry();
					again = true;
				}
				finally
				{
					this.HandleContractFinally(methodName, returnTypeStr, true);
				}
			}
			while (again);

			return result;
		}
	}
}
