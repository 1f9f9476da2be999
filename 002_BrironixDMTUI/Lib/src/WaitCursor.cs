using System;
using System.Windows.Input;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Shows the wait cursor over the program's windows until disposed.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor previousCursor;

        public WaitCursor()
        {
            previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = previousCursor;
        }
    }
}
