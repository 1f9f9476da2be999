using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using Brironix.ServiceModel.Channels;

using Ice.Contracts;

namespace Ice.Proxy.Lib
{
	/// <summary>
	/// Client proxy of the session service. Every call runs through ImplBase: headers, BPM call
	/// context, retries of failed connections and translation of faults into exceptions.
	/// </summary>
	public class SessionModImpl : ImplBase<SessionModSvcContract>
	{
		public SessionModImpl(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
			: base(address, binding, credentials, useCachedChannel)
		{
		}

		public Guid Login()
		{
			return this.Call("Login", "System.Guid", service => service.Login());
		}

		public void Logout()
		{
			this.Call("Logout", "System.Void", service =>
			{
				service.Logout();
				return true;
			});
		}

		public SessionModData GetSessionInfo()
		{
			return this.Call("GetSessionInfo", typeof(SessionModData).FullName, service => service.GetSessionInfo());
		}

		public SessionModData SetCompany(string companyID)
		{
			return this.Call("SetCompany", typeof(SessionModData).FullName, service => service.SetCompany(companyID));
		}

		/// <summary>
		/// One service call: sends it, runs the BPM handlers the reply asks for (calling again
		/// while they ask for one more step), retries a failed connection with a growing wait,
		/// and turns a fault into its exception.
		/// </summary>
		private TResult Call<TResult>(string methodName, string returnTypeStr, Func<SessionModSvcContract, TResult> call)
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
