/*
 * Small contracts a view model can implement: a tab header, an automatic run hook, a check on
 * whether its window may close, and a default width and height.
 */
namespace Brironix.DMT.UI
{
    using Brironix.DMT.Lib;

    public interface ITabViewModel
    {
        string HeaderContent { get; }
    }

    interface IAutoRun
    {
        void AutoRun();
    }

    public interface IHandleWindowClosing
    {
        bool AllowClose();
    }

    public interface IHaveDefaultWidth
    {
        int Width { get;}
    }

    public interface IHaveDefaultHeight
    {
        int Height { get; }
    }
}
