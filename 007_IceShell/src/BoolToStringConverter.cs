using System;

namespace IceShell
{
    /// <summary>
    /// A bool to string converter to tell if a editor is using a format string
    /// in binding to editor value
    /// </summary>
    public class BoolToStringConverter : BoolToValueConverter<String>
    {}
}
