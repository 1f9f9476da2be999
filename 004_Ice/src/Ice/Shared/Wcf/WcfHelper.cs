using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

namespace Ice.Shared.Wcf
{
	/// <summary>
	/// Helpers shared by the client proxies and the service side: the relative address of a
	/// service contract, message headers of the current operation and the retry rule.
	/// </summary>
	public static class WcfHelper
	{
		private const string ContractsSegment = "Contracts";
		private const string ContractSuffix = "SvcContract";

		/// <summary>
		/// Returns the address of a service relative to the application server, built from the
		/// contract type: the namespace part before "Contracts", the namespace parts after it and
		/// the contract name without "SvcContract", joined by "/". For example
		/// Ice.Contracts.BO.UserFileSvcContract gives "Ice/BO/UserFile" and
		/// Ice.Contracts.SessionModSvcContract gives "Ice/SessionMod".
		/// </summary>
		public static string GetUriPath(Type contractType)
		{
			if (contractType == null)
			{
				throw new ArgumentNullException(nameof(contractType));
			}

			var name = contractType.Name;
			if (name.EndsWith(ContractSuffix, StringComparison.Ordinal) && name.Length > ContractSuffix.Length)
			{
				name = name.Substring(0, name.Length - ContractSuffix.Length);
			}

			var parts = (contractType.Namespace ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			int contractsIndex = parts.IndexOf(ContractsSegment);
			if (contractsIndex >= 0)
			{
				parts.RemoveAt(contractsIndex);
			}

			parts.Add(name);
			return string.Join("/", parts);
		}

		/// <summary>
		/// True when a failed call may be sent again: the channel or the connection failed
		/// (server not reached, connection dropped, channel faulted or aborted, server too busy).
		/// Faults sent back by the service, security and protocol errors are not retried.
		/// </summary>
		public static bool IsRetryableException(Exception exception)
		{
			if (exception == null)
			{
				return false;
			}

			if (exception is FaultException
				|| exception is MessageSecurityException
				|| exception is SecurityNegotiationException
				|| exception is ActionNotSupportedException
				|| exception is QuotaExceededException
				|| exception is ProtocolException)
			{
				return false;
			}

			return exception is CommunicationException;
		}

		/// <summary>
		/// True when an operation context is current, that is, inside a service operation or an
		/// OperationContextScope of a client channel.
		/// </summary>
		public static bool HasOperationContext()
		{
			return OperationContext.Current != null;
		}

		/// <summary>
		/// Adds a header holding value to the message the current operation context sends.
		/// </summary>
		public static void AddOutgoingMessageHeader(string name, string ns, object value)
		{
			var context = OperationContext.Current;
			if (context == null)
			{
				throw new InvalidOperationException("No operation context is current.");
			}

			int index = context.OutgoingMessageHeaders.FindHeader(name, ns);
			if (index >= 0)
			{
				context.OutgoingMessageHeaders.RemoveAt(index);
			}

			context.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(name, ns, value));
		}

		/// <summary>
		/// The headers of the message the current operation context received: the request inside
		/// a service operation, the last reply inside a client OperationContextScope. Null when no
		/// context is current.
		/// </summary>
		public static MessageHeaders GetIncomingMessageHeaders()
		{
			var context = OperationContext.Current;
			if (context == null)
			{
				return null;
			}

			var headers = context.IncomingMessageHeaders;
			if (headers == null)
			{
				var replyHeaders = context.Extensions.Find<ReplyHeadersExtension>();
				headers = replyHeaders == null ? null : replyHeaders.Headers;
			}

			return headers;
		}

		/// <summary>
		/// Reads a header of the message the current operation context received; returns the
		/// default value when no context is current or the message has no such header.
		/// </summary>
		public static T GetHeader<T>(string name, string ns)
		{
			var headers = GetIncomingMessageHeaders();
			if (headers == null)
			{
				return default(T);
			}

			int index = headers.FindHeader(name, ns);
			if (index < 0)
			{
				return default(T);
			}

			return headers.GetHeader<T>(index);
		}
	}
}
