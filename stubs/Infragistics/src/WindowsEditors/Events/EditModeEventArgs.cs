// Stand-in for Infragistics' edit-mode event arguments (Infragistics.Windows.Editors.Events).
using System;

namespace Infragistics.Windows.Editors.Events
{
    /// <summary>
    /// Arguments of EditModeStarted.
    /// </summary>
    public class EditModeStartedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of EditModeEnded.
    /// </summary>
    public class EditModeEndedEventArgs : EventArgs
    {
    }
}
