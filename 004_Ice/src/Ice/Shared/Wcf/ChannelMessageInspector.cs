using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Ice.Shared.Wcf
{
	/// <summary>
	/// User name and password sent as a message header by a binding that has no message
	/// security of its own (SSL offloaded in front of the server, so the transport the client
	/// library sees carries the credentials as they are).
	/// </summary>
	[DataContract(Namespace = HeaderNamespace)]
	public class UserNameCredentialHeader
	{
		public const string HeaderName = "UserNameCredential";
		public const string HeaderNamespace = "urn:epic:headers:UserNameCredential";

		[DataMember]
		public string UserName { get; set; }

		[DataMember]
		public string Password { get; set; }
	}

	/// <summary>
	/// Holds the headers of the last reply received inside an operation context scope, for
	/// runtimes whose client side leaves OperationContext.IncomingMessageHeaders empty.
	/// </summary>
	internal class ReplyHeadersExtension : IExtension<OperationContext>
	{
		public MessageHeaders Headers { get; set; }

		public void Attach(OperationContext owner)
		{
		}

		public void Detach(OperationContext owner)
		{
		}
	}

	/// <summary>
	/// Client inspector of every channel of a channel entry: adds the user name header when the
	/// binding carries no credentials itself, and keeps the reply headers for the current
	/// operation context.
	/// </summary>
	internal class ChannelMessageInspector : IClientMessageInspector, IEndpointBehavior
	{
		private readonly UserNameCredentialHeader credential;

		public ChannelMessageInspector(UserNameCredentialHeader credential)
		{
			this.credential = credential;
		}

		public object BeforeSendRequest(ref Message request, IClientChannel channel)
		{
			if (this.credential != null && request.Headers.FindHeader(UserNameCredentialHeader.HeaderName, UserNameCredentialHeader.HeaderNamespace) < 0)
			{
				request.Headers.Add(MessageHeader.CreateHeader(UserNameCredentialHeader.HeaderName, UserNameCredentialHeader.HeaderNamespace, this.credential));
			}

			return null;
		}

		public void AfterReceiveReply(ref Message reply, object correlationState)
		{
			var context = OperationContext.Current;
			if (context == null || reply == null)
			{
				return;
			}

			var extension = context.Extensions.Find<ReplyHeadersExtension>();
			if (extension == null)
			{
				extension = new ReplyHeadersExtension();
				context.Extensions.Add(extension);
			}

			extension.Headers = new MessageHeaders(reply.Headers);
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			clientRuntime.MessageInspectors.Add(this);
		}

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
		}

		public void Validate(ServiceEndpoint endpoint)
		{
		}
	}
}
