// Namespaces the client code names in its using directives; the types it uses from them are
// in the files of those namespaces.
namespace Ice.Contracts.BO { internal static class NamespaceDoc { } }
namespace Ice.Config { internal static class NamespaceDoc { } }
namespace Ice.Lib.ExtendedProps { internal static class NamespaceDoc { } }
namespace Ice.Lib.ExtensionMethods { internal static class NamespaceDoc { } }
namespace Ice.Lib.HelpOverlay { internal static class NamespaceDoc { } }
namespace Ice.Menu.Main { internal static class NamespaceDoc { } }
namespace Brironix.Mfg.UICommon.ShellApps { internal static class NamespaceDoc { } }
namespace Ice.Lib.ObjExecer { internal static class NamespaceDoc { } }
namespace Ice.Core.Preferences { internal static class NamespaceDoc { } }
namespace Ice.Lib.Resources { internal static class NamespaceDoc { } }
namespace Ice.Lib.Tracing { internal static class NamespaceDoc { } }
namespace Ice.UI.ViewModel { internal static class NamespaceDoc { } }
namespace Ice.UI.Toolbox { internal static class NamespaceDoc { } }
namespace Ice.UI.MenuUtility { internal static class NamespaceDoc { } }
namespace Ice.UI.FormFunctions { internal static class NamespaceDoc { } }
namespace Ice.UI.Adapters { internal static class NamespaceDoc { } }
namespace Ice.BO.WrapperHelpers { internal static class NamespaceDoc { } }
namespace Ice.Lib.Shell { internal static class NamespaceDoc { } }
namespace ShellLib { internal static class NamespaceDoc { } }
