// Stand-in for Infragistics' XamTextEditor (Infragistics.Windows.Editors): a text value editor.
namespace Infragistics.Windows.Editors
{
    /// <summary>
    /// Edits a string value.
    /// </summary>
    public class XamTextEditor : TextEditorBase
    {
    }
}
