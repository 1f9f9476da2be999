/*
 * Supplies localized label text for the rename-shortcut dialog by reading a resource string on
 * every get. No property raises change events, so bound text is read once.
 */
using IceShell.Resources;

namespace IceShell.Apps.Home
{
    public class RenameShortcutDialogViewModel : NotifyPropertyChangedBase
    {
        public RenameShortcutDialogViewModel()
        {

        }
        public string RenameShortcut { get { return Strings.App_RenameShortCutDialog_RenameShortcut; } }
        public string WhatIsName { get { return Strings.App_RenameShortCutDialog_WhatIsName; } }
        public string WouldYouSelectDifferentCompanyContext { get { return Strings.App_Common_WouldYouSelectDifferentCompanyContext; } }
    }
}
