// The XAML namespace URIs that src/*.xaml use for the replaced libraries.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dragablz", "Dragablz")]
[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dockablz", "Dragablz.Dockablz")]
