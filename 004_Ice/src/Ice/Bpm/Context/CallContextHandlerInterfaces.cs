using System;
using Ice.Bpm;

namespace Ice.Bpm.Context
{
    /// <summary>
    /// Describes a call context handler required interface, used by a call header manager to cache
    /// every call context handler extensiosn associated with a call session.
    /// </summary>
    public interface ICallContextHandler : ICallContextHandlerBase, IDisposable
    {
        /// <summary>
        /// Method called by call header manager to dispatch the header this handler expected
        /// If the handler handles the header and modified the contextData, it should return true
        /// </summary>
        /// <param name="contextData"></param>
        /// <returns></returns>
        bool Handle(ContextDataSet contextData);
    }

    /// <summary>
    /// Describes a call context handler required interface, used by a call header manager to cache
    /// every call context handler extensiosn associated with a call session.
    /// </summary>
    public interface ICallContextHandler2 : ICallContextHandlerBase, IDisposable
    {
        /// <summary>
        /// Method called by call header manager to dispatch the header this handler expected
        /// </summary>
        /// <param name="man"></param>
        /// <param name="contextData"></param>
        void Handle(CallContextManager man, ContextDataSet contextData);
    }
}
