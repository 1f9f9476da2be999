// Stand-in for the namespaces of the "DDW" C# parser that the translation tool names only in its
// using lines (DDW.SymTab, Tools). Nothing in them is called; each holds one marker so that the
// namespace exists.
namespace DDW.SymTab
{
    internal static class Marker
    {
    }
}

namespace Tools
{
    internal static class Marker
    {
    }
}
