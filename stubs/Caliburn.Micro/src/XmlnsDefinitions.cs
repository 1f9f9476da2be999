// Stand-in for the WPF platform part of Caliburn.Micro: the XAML namespace the DMT views use
// (xmlns:cal="http://www.caliburnproject.org").
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
[assembly: XmlnsPrefix("http://www.caliburnproject.org", "cal")]
