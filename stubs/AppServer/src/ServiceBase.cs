// Stand-in for the application server (not available here): what every stand-in service does
// with a call — reads the call headers the client sends (SessionInfo, License, CallInfo,
// ContextHeader), records the call, checks the session, sends the call context back and turns
// errors into FaultException<BrironixFaultDetail>.
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Brironix.Hosting;

using Ice.Bpm;
using Ice.Common;
using Ice.Shared.Wcf;

namespace AppServer
{
	public abstract class ServiceBase
	{
		protected ServiceBase(ServerState state)
		{
			this.State = state;
		}

		protected ServerState State { get; }

		/// <summary>
		/// Records the call and returns what it was sent with.
		/// </summary>
		protected ReceivedCall Receive(string operation)
		{
			var sessionInfo = WcfHelper.GetHeader<SessionInfo>("SessionInfo", "urn:epic:headers:SessionInfo");
			var license = WcfHelper.GetHeader<License>("License", "urn:epic:headers:License");
			var callInfo = WcfHelper.GetHeader<CallInfo>(CallInfo.HeaderName, CallInfo.HeaderNamespace);
			var context = WcfHelper.GetHeader<ContextHeader>("ContextHeader", "urn:epic:headers:ContextHeader");

			var call = new ReceivedCall
			{
				Operation = operation,
				SessionID = sessionInfo == null ? Guid.Empty : sessionInfo.SessionID,
				ClaimedLicense = license == null ? null : license.Claimedlicense,
				CorrelationId = callInfo == null ? Guid.Empty : callInfo.CorrelationId,
				CommunicationType = WcfHelper.GetHeader<string>("CommunicationType", "urn:epic:headers:CommunicationType"),
				BpmCharacter01 = context == null ? null : context.Context.BpmData.Select(r => r.Character01).FirstOrDefault(),
			};

			this.State.Calls.Enqueue(call);
			this.ReceivedContext = context;
			return call;
		}

		/// <summary>
		/// The call context the current call was sent with, or null.
		/// </summary>
		protected ContextHeader ReceivedContext { get; private set; }

		/// <summary>
		/// The open session the call names; a fault when it names none or an unknown one.
		/// </summary>
		protected ServerSession GetSession(ReceivedCall call)
		{
			ServerSession session;
			if (call.SessionID == Guid.Empty || !this.State.Sessions.TryGetValue(call.SessionID, out session))
			{
				throw Fault(new InvalidSessionException(call.SessionID));
			}

			return session;
		}

		/// <summary>
		/// Sends the call context back with the reply, with the info messages added, as the
		/// server does once its BPM directives have run.
		/// </summary>
		protected void ReturnContext(params string[] infoMessages)
		{
			var context = this.ReceivedContext;
			if (context == null)
			{
				return;
			}

			foreach (var text in infoMessages)
			{
				context.Context.InfoMessage.Add(new Ice.Tablesets.InfoMessageRow { MessageText = text });
			}

			WcfHelper.AddOutgoingMessageHeader(context.Name, context.Namespace, context);
		}

		/// <summary>
		/// The fault the client turns back into ex's exception type.
		/// </summary>
		public static FaultException<BrironixFaultDetail> Fault(Exception ex)
		{
			return new FaultException<BrironixFaultDetail>(new BrironixFaultDetail(ex, false), new FaultReason(ex.Message));
		}
	}
}
