/*
 * Supplies two localized captions for the tile group editing dialog, each read from the string
 * resources whenever accessed.
 */
using IceShell.Resources;

namespace IceShell.Apps.Home
{
    public class EditTileGroupDialogViewModel : NotifyPropertyChangedBase
    {
        public EditTileGroupDialogViewModel()
        {
        }

        public string EditTileGroup => Strings.App_EditTileGroupDialog_EditTileGroup;

        public string WhatIsTitle => Strings.App_EditTileGroupDialog_WhatIsTitle;
    }
}
