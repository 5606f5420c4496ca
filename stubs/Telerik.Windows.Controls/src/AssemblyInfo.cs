// Stand-in for Telerik UI for WPF, written from this project's callers: maps Telerik's XAML namespace
// onto the stand-in's CLR namespaces, so XAML using xmlns:telerik="http://schemas.telerik.com/2008/xaml/presentation" compiles unchanged.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Data")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.DragDrop")]
[assembly: XmlnsPrefix("http://schemas.telerik.com/2008/xaml/presentation", "telerik")]
