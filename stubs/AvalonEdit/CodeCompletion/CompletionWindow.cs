// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.CodeCompletion namespace, which MainWindow.8.cs
// names in a using line; the program calls nothing in it.
namespace ICSharpCode.AvalonEdit.CodeCompletion
{
	internal static class NamespaceMarker
	{
	}
}
