using System;

namespace Ice.Lib.Framework.Bridge.ClientBehavior
{
	/// <summary>
	/// Where the client hears what web pages ask of it.
	/// </summary>
	public interface IClientBehaviorProvider
	{
		/// <summary>
		/// A page of this channel asks the client to act.
		/// </summary>
		event EventHandler<ActionMessage> ClientActionRequired;

		/// <summary>
		/// A page of any channel asks every client window to act.
		/// </summary>
		event EventHandler<ActionMessage> GlobalClientActionRequired;

		/// <summary>
		/// A page asks the client for a value.
		/// </summary>
		event EventHandler<ClientDataArgs> ClientDataRequested;
	}

	/// <summary>
	/// Raises the client behaviour events for the messages handed to it.
	/// </summary>
	public class ClientBehaviorProvider : IClientBehaviorProvider
	{
		public event EventHandler<ActionMessage> ClientActionRequired;

		public event EventHandler<ActionMessage> GlobalClientActionRequired;

		public event EventHandler<ClientDataArgs> ClientDataRequested;

		/// <summary>
		/// Hands on a message: a data request returns the handlers' answer, an action returns null.
		/// </summary>
		internal object Receive(ActionMessage message, bool global, bool dataRequest)
		{
			if (dataRequest)
			{
				var args = new ClientDataArgs(message);
				this.ClientDataRequested?.Invoke(this, args);
				return args.ClientDataResponse;
			}

			(global ? this.GlobalClientActionRequired : this.ClientActionRequired)?.Invoke(this, message);
			return null;
		}
	}

	/// <summary>
	/// Arguments of "homeshell.ChangeSession".
	/// </summary>
	public class ChangeSessionArgs
	{
		public string newCompanyId { get; set; }

		public string newPlantId { get; set; }
	}

	/// <summary>
	/// Arguments of "homeshell.ChangeWorkstation".
	/// </summary>
	public class ChangeWorkstationArgs
	{
		public string newWorkstationId { get; set; }

		public string newWorkstationDesc { get; set; }
	}

	/// <summary>
	/// Arguments of "homeshell.ChangeSpecificUser" as the web bridge hands them on; the members
	/// are those of <see cref="Ice.Lib.Framework.ClientBehavior.ChangeSpecificUserArgs"/>, the
	/// type the session manager takes.
	/// </summary>
	public class ChangeSpecificUserArgs : Ice.Lib.Framework.ClientBehavior.ChangeSpecificUserArgs
	{
	}

	/// <summary>
	/// Arguments of "homeshell.LaunchEducationCoursesUI".
	/// </summary>
	public class LaunchEducationCoursesUIArgs
	{
		public Ice.Core.Session Session { get; set; }
	}

	/// <summary>
	/// Arguments of "homeshell.LoadWpfApp": the app to show, with its page and tile where it has them.
	/// </summary>
	public class LoadWpfAppArgs
	{
		public string appType { get; set; }

		public string url { get; set; }

		public string tileGuid { get; set; }
	}

	/// <summary>
	/// Arguments of "homeshell.launchWinForm".
	/// </summary>
	public class LaunchWinFormArgs
	{
		public Ice.BO.MenuDataSet.MenuRow MenuRow { get; set; }

		public string CompanyId { get; set; }

		public string AppserverUrl { get; set; }

		public string PlantId { get; set; }

		public object LaunchOptions { get; set; }

		public Ice.Core.Session Session { get; set; }
	}
}
