using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Brironix DMT")]
[assembly: AssemblyProduct("Brironix DMT")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0")]
[assembly: InternalsVisibleTo("DMT.Tests")]
[assembly: InternalsVisibleTo("DMT.UI.Tests")]
