// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader: reads a
// highlighting definition in the XSHD format: the root SyntaxDefinition and its name; each other
// definition that an Import element names must be found through the resolver. Rules and colours are
// not read: the replacement TextEditor shows text without colours.
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
	public static class HighlightingLoader
	{
		private const string XshdNamespace = "http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008";

		public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(reader);
			XmlElement root = xml.DocumentElement;
			if (root.LocalName != "SyntaxDefinition" || root.NamespaceURI != XshdNamespace)
			{
				throw new XmlException("Not a highlighting definition: root element " + root.Name);
			}
			LoadedDefinition definition = new LoadedDefinition(root.GetAttribute("name"));
			foreach (XmlElement element in root.GetElementsByTagName("Import", XshdNamespace))
			{
				// ruleSet="Definition/RuleSet" names another definition; a name without a slash is a
				// rule set of this file.
				string ruleSet = element.GetAttribute("ruleSet");
				if (ruleSet.IndexOf('/') < 0)
				{
					continue;
				}
				string name = ruleSet.Substring(0, ruleSet.IndexOf('/'));
				IHighlightingDefinition imported = (resolver != null) ? resolver.GetDefinition(name) : null;
				if (imported == null)
				{
					throw new XmlException("Imported highlighting definition not found: " + name);
				}
			}
			return definition;
		}

		private sealed class LoadedDefinition : IHighlightingDefinition
		{
			public LoadedDefinition(string name)
			{
				Name = name;
			}

			public string Name { get; private set; }
		}
	}
}
