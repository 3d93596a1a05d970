// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader: loads a
// highlighting definition from an XML reader. Its rules and colours are not taken: the replacement
// TextEditor shows text without colours.
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
	public static class HighlightingLoader
	{
		public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
		{
			// A reader that holds no well-formed XML throws here.
			new XmlDocument().Load(reader);
			return new LoadedDefinition();
		}

		private sealed class LoadedDefinition : IHighlightingDefinition
		{
		}
	}
}
