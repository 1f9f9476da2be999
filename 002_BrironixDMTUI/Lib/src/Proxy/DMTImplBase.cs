using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using Brironix.ServiceModel.Channels;

namespace Brironix.DMT.Lib.Proxy
{
    /// <summary>
    /// Runs one service operation through the core library's call steps: init, channel and
    /// headers, the call, return headers, retry of a retryable failure, fault translation and
    /// the trace packet.
    /// </summary>
    public abstract class DMTImplBase<TContract> : ImplBase<TContract>
        where TContract : class
    {
        protected DMTImplBase(EndpointAddress address, Binding binding, ClientCredentials credentials, bool useCachedChannel)
            : base(address, binding, credentials, useCachedChannel)
        {
        }

        protected TResult Call<TResult>(string methodName, string returnType, Func<TContract, TResult> operation)
        {
            return this.CallOperation(methodName, returnType, false, operation);
        }

        protected void Call(string methodName, Action<TContract> operation)
        {
            this.CallOperation<object>(methodName, "System.Void", false, service =>
            {
                operation(service);
                return null;
            });
        }
    }
}
