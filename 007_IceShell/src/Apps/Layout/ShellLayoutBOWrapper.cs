/*
 * Runs caller-supplied actions against a ShellLayoutImpl service object created for the session
 * that the injected delegate returns at the moment of the call. Each CallBOMethod call creates its
 * own instance, so no service object is kept between calls and a session switch takes effect on
 * the next call.
 */
using System;
using Ice.Contracts;
using System.ServiceModel;
using Ice.Proxy.BO;
using Ice.Core;
using Ice.Lib.Framework;

namespace IceShell.Apps.Layout
{
    public class ShellLayoutBOWrapper : IShellLayoutBOWrapper
    {
        #region Properties/Fields
        readonly Func<Ice.Core.Session> getCurrentSession;

        /// <summary>
        /// The delegate is invoked every time, so the session is read fresh rather than captured at
        /// construction.
        /// </summary>
        private ShellLayoutImpl GetLayoutBO()
        {
            return WCFServiceSupport.CreateImpl<ShellLayoutImpl>(getCurrentSession.Invoke(), 
                ShellLayoutImpl.UriPath);

        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="getCurrentSession">Function that returns the current session.</param>
        public ShellLayoutBOWrapper(Func<Ice.Core.Session> getCurrentSession)
        {
            this.getCurrentSession = getCurrentSession;
        }
        #endregion

        #region IShellLayoutBOWrapperMembers

        public void CallBOMethod(Action<ShellLayoutImpl> actionToRun)
        {
            actionToRun(this.GetLayoutBO());
        }

        public TReturn CallBOMethod<TReturn>(Func<ShellLayoutImpl, TReturn> actionToRun)
        {
            return actionToRun(this.GetLayoutBO());
        }
        #endregion
    }
}
