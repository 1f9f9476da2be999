using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("AutoUpdate")]
[assembly: AssemblyCompany("Brironix")]
[assembly: AssemblyProduct("Brironix AutoUpdate")]
[assembly: ComVisible(false)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AutoUpdate.Tests")]
