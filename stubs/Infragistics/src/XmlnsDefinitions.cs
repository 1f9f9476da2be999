// Stand-in for the Infragistics WPF assemblies: the XAML namespaces the shell's views use
// ("http://schemas.infragistics.com/xaml" and "http://infragistics.com/Editors").
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.Controls.Editors")]
[assembly: XmlnsDefinition("http://schemas.infragistics.com/xaml", "Infragistics.DragDrop")]
[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]
[assembly: XmlnsPrefix("http://schemas.infragistics.com/xaml", "ig")]
[assembly: XmlnsPrefix("http://infragistics.com/Editors", "igEditors")]
