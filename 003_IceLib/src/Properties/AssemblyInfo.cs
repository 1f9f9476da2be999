using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Brironix")]
[assembly: AssemblyCompany("Brironix")]
[assembly: AssemblyProduct("Brironix")]
[assembly: InternalsVisibleTo("Brironix.Tests")]
