// Stand-in for the Xceed WPF Toolkit (Xceed.Wpf.Toolkit), written from the project's callers:
// the XAML namespace ManufactureView.xaml maps and the theme that holds the controls' templates.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
