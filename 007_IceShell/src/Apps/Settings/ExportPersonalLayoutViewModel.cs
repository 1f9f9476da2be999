/*
 * Supplies the fixed localized texts for the export-layout prompt: a title, two message lines and
 * the three button captions.
 */
using IceShell.Resources;

namespace IceShell.Apps.Settings
{
    /// <summary>
    /// ViewModel for ExportPersonalLayoutViewModel.
    /// </summary>
    public class ExportPersonalLayoutViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Each getter reads straight from Strings and stores nothing, so no change notification is
        /// ever raised; a caption differs only if the resource lookup returns a different string.
        /// </summary>
        public string Title
        {
            get {
                return Strings.App_Settings_DiscardCurrentLayout_Title;
            }
        }

        public string Message1
        {
            get {
                return Strings.App_Settings_ExportCurrentLayout_Msg1;
            }
        }

        public string Message2
        {
            get {
                return Strings.App_Settings_ExportCurrentLayout_Msg2;
            }
        }

        public string Export
        {
            get {
                return Strings.App_Settings_ExportCurrentLayout;
            }
        }

        public string Discard
        {
            get {
                return Strings.App_Settings_DiscardCurrentLayout;
            }
        }

        public string Cancel
        {
            get {
                return Strings.App_Settings_CancelSelect;
            }
        }
    }
}
