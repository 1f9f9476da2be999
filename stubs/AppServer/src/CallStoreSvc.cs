// Stand-in for the application server (not available here): a generic service for the client
// library's service-call path. It keeps the values it is sent in memory and answers from them;
// it needs an open session, as every server service does.
using System.ServiceModel;

using Ice.Common;
using Ice.Contracts;

namespace Ice.Contracts
{
	[ServiceContract(Namespace = "urn:ice:contracts:CallStore")]
	public interface CallStoreSvcContract
	{
		/// <summary>
		/// Keeps value under key, replacing the value kept before (an info message tells so).
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		void Put(string key, string value);

		/// <summary>
		/// Returns the value kept under key; a RecordNotFoundException fault when there is none.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(BrironixFaultDetail))]
		string Get(string key);
	}
}

namespace AppServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class CallStoreSvc : ServiceBase, CallStoreSvcContract
	{
		public CallStoreSvc(ServerState state)
			: base(state)
		{
		}

		public void Put(string key, string value)
		{
			var call = this.Receive(nameof(Put));
			var session = this.GetSession(call);

			string previous = null;
			this.State.Values.AddOrUpdate(key, value, (k, old) =>
			{
				previous = old;
				return value;
			});

			if (previous != null)
			{
				this.ReturnContext(string.Format("{0} replaced the value of {1}.", session.User.UserID, key));
			}
			else
			{
				this.ReturnContext();
			}
		}

		public string Get(string key)
		{
			var call = this.Receive(nameof(Get));
			this.GetSession(call);

			string value;
			if (key == null || !this.State.Values.TryGetValue(key, out value))
			{
				throw Fault(new RecordNotFoundException("Record not found: " + key));
			}

			this.ReturnContext();
			return value;
		}
	}
}
