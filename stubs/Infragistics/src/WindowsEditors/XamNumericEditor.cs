// Stand-in for Infragistics' XamNumericEditor (Infragistics.Windows.Editors): a numeric value
// editor whose Value takes the ValueType the view gives (e.g. Double).
namespace Infragistics.Windows.Editors
{
    /// <summary>
    /// Edits a number.
    /// </summary>
    public class XamNumericEditor : TextEditorBase
    {
        static XamNumericEditor()
        {
            ValueTypeProperty.OverrideMetadata(typeof(XamNumericEditor),
                new System.Windows.PropertyMetadata(typeof(double), (d, e) => d.CoerceValue(ValueProperty)));
        }
    }
}
