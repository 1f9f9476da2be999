using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("IceShell")]
[assembly: AssemblyProduct("IceShell")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("IceShell.Tests")]
