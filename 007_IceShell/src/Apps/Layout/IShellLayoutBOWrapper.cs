/*
 * Runs a delegate against a ShellLayoutImpl proxy, either discarding or returning its result.
 */
using System;
using Ice.BO;

namespace IceShell.Apps.Layout
{
    public interface IShellLayoutBOWrapper
    {
        void CallBOMethod(Action<Ice.Proxy.BO.ShellLayoutImpl> actionToRun);
        TReturn CallBOMethod<TReturn>(Func<Ice.Proxy.BO.ShellLayoutImpl, TReturn> actionToRun);
    }
}
