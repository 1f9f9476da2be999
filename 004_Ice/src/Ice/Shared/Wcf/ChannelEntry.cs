using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Ice.Shared.Wcf
{
	/// <summary>
	/// One channel factory for an endpoint (binding, address and credentials), with the settings
	/// that every channel it creates shares.
	/// </summary>
	public abstract class ChannelEntry
	{
		private TimeSpan operationTimeout;

		protected ChannelEntry(Binding binding, EndpointAddress endpointAddress, ClientCredentials clientCredentials)
		{
			this.Binding = binding ?? throw new ArgumentNullException(nameof(binding));
			this.EndpointAddress = endpointAddress ?? throw new ArgumentNullException(nameof(endpointAddress));
			this.ClientCredentials = clientCredentials;
			this.operationTimeout = binding.SendTimeout;
		}

		/// <summary>
		/// How long a channel a proxy owns (not the shared one) is used before it is replaced.
		/// Zero or less: it is never replaced for its age.
		/// </summary>
		public static TimeSpan ChannelTimeToLive { get; set; } = TimeSpan.Zero;

		public Binding Binding { get; }

		public EndpointAddress EndpointAddress { get; }

		public ClientCredentials ClientCredentials { get; }

		/// <summary>
		/// The time an operation on a channel of this entry may take; the binding's send timeout
		/// until it is set.
		/// </summary>
		public TimeSpan OperationTimeout
		{
			get { return this.operationTimeout; }
		}

		/// <summary>
		/// Sets the operation timeout of the channels created from now on and of the open shared channel.
		/// </summary>
		public void SetOperationTimeout(TimeSpan timeout)
		{
			this.operationTimeout = timeout;
			this.ApplyOperationTimeout();
		}

		protected abstract void ApplyOperationTimeout();
	}

	/// <summary>
	/// The channel factory of one contract and endpoint, and the channel that proxies share
	/// (re-created after it faults or is closed).
	/// </summary>
	public class ChannelEntry<TContract> : ChannelEntry
		where TContract : class
	{
		private readonly object sync = new object();
		private TContract sharedChannel;

		public ChannelEntry(Binding binding, EndpointAddress endpointAddress, ClientCredentials clientCredentials)
			: base(binding, endpointAddress, clientCredentials)
		{
			this.ChannelFactory = new ChannelFactory<TContract>(binding, endpointAddress);

			if (clientCredentials != null)
			{
				var behaviors = this.ChannelFactory.Endpoint.Behaviors;
				behaviors.Remove<ClientCredentials>();
				behaviors.Add(clientCredentials);
			}

			// A binding without message security sends the user name and password as a header.
			UserNameCredentialHeader credential = null;
			var customBinding = binding as CustomBinding;
			if (clientCredentials != null && !string.IsNullOrEmpty(clientCredentials.UserName.UserName)
				&& (customBinding == null || customBinding.Elements.Find<SecurityBindingElement>() == null))
			{
				credential = new UserNameCredentialHeader { UserName = clientCredentials.UserName.UserName, Password = clientCredentials.UserName.Password };
			}

			this.ChannelFactory.Endpoint.Behaviors.Add(new ChannelMessageInspector(credential));
		}

		public ChannelFactory<TContract> ChannelFactory { get; }

		/// <summary>
		/// Creates and opens a new channel that the caller owns and closes with CloseChannel(channel).
		/// </summary>
		public TContract CreateNewChannel()
		{
			TContract channel;
			lock (this.sync)
			{
				channel = this.ChannelFactory.CreateChannel();
			}

			var contextChannel = (IContextChannel)channel;
			contextChannel.OperationTimeout = this.OperationTimeout;
			contextChannel.Open();
			return channel;
		}

		/// <summary>
		/// Returns the shared channel, creating a new one when there is none or it is no longer usable.
		/// </summary>
		public TContract GetContract()
		{
			lock (this.sync)
			{
				var current = this.sharedChannel as ICommunicationObject;
				if (current == null || current.State == CommunicationState.Faulted || current.State == CommunicationState.Closed || current.State == CommunicationState.Closing)
				{
					if (current != null)
					{
						Close(current);
					}

					this.sharedChannel = this.CreateNewChannel();
				}

				return this.sharedChannel;
			}
		}

		/// <summary>
		/// Closes the shared channel, so the next GetContract opens a new one.
		/// </summary>
		public void CloseChannel()
		{
			TContract channel;
			lock (this.sync)
			{
				channel = this.sharedChannel;
				this.sharedChannel = null;
			}

			this.CloseChannel(channel);
		}

		/// <summary>
		/// Closes a channel; a faulted channel, or one that fails to close, is aborted.
		/// </summary>
		public void CloseChannel(TContract channel)
		{
			var communicationObject = channel as ICommunicationObject;
			if (communicationObject != null)
			{
				Close(communicationObject);
			}
		}

		protected override void ApplyOperationTimeout()
		{
			lock (this.sync)
			{
				var contextChannel = this.sharedChannel as IContextChannel;
				if (contextChannel != null)
				{
					contextChannel.OperationTimeout = this.OperationTimeout;
				}
			}
		}

		private static void Close(ICommunicationObject communicationObject)
		{
			try
			{
				if (communicationObject.State == CommunicationState.Faulted)
				{
					communicationObject.Abort();
				}
				else if (communicationObject.State != CommunicationState.Closed)
				{
					communicationObject.Close();
				}
			}
			catch (CommunicationException)
			{
				communicationObject.Abort();
			}
			catch (TimeoutException)
			{
				communicationObject.Abort();
			}
		}
	}
}
