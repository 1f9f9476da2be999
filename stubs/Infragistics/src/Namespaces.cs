// Stand-in for the Infragistics WPF assemblies: namespaces that shell files import with a
// using directive but take no type from. Each holds one empty marker class so the imports
// resolve; nothing calls these classes.
namespace Infragistics.Windows
{
    /// <summary>Marks the Infragistics.Windows namespace (imported, no type used).</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Infragistics.Windows.Controls
{
    /// <summary>Marks the Infragistics.Windows.Controls namespace (imported, no type used).</summary>
    public static class NamespaceMarker
    {
    }
}

namespace Infragistics.Controls.Menus
{
    /// <summary>Marks the Infragistics.Controls.Menus namespace (imported, no type used).</summary>
    public static class NamespaceMarker
    {
    }
}
