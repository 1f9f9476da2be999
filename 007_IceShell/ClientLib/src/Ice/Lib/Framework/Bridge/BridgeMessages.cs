using System;

namespace Ice.Lib.Framework.Bridge
{
	/// <summary>
	/// A message between a web page and the client: what to do, its arguments and who sent it.
	/// </summary>
	public class ActionMessage : EventArgs
	{
		public string action { get; set; }

		public object args { get; set; }

		public string source { get; set; }
	}

	/// <summary>
	/// A web page asks the client for a value; a handler sets ClientDataResponse.
	/// </summary>
	public class ClientDataArgs : EventArgs
	{
		public ClientDataArgs(ActionMessage request)
		{
			this.ClientDataRequest = request;
		}

		public ActionMessage ClientDataRequest { get; }

		public object ClientDataResponse { get; set; }
	}
}
