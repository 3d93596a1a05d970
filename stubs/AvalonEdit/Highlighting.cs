// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting: highlighting definitions and the
// manager that finds a definition by name.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting
{
	/// <summary>A syntax highlighting definition.</summary>
	public interface IHighlightingDefinition
	{
		string Name { get; }
	}

	/// <summary>Finds the definition that another definition imports, by name.</summary>
	public interface IHighlightingDefinitionReferenceResolver
	{
		IHighlightingDefinition GetDefinition(string name);
	}

	/// <summary>The definitions registered by name.</summary>
	public class HighlightingManager : IHighlightingDefinitionReferenceResolver
	{
		private static readonly HighlightingManager instance = new HighlightingManager();

		private readonly Dictionary<string, IHighlightingDefinition> definitions = new Dictionary<string, IHighlightingDefinition>();

		public static HighlightingManager Instance
		{
			get { return instance; }
		}

		public void RegisterHighlighting(string name, IHighlightingDefinition definition)
		{
			lock (definitions)
			{
				definitions[name] = definition;
			}
		}

		public IHighlightingDefinition GetDefinition(string name)
		{
			lock (definitions)
			{
				IHighlightingDefinition definition;
				return definitions.TryGetValue(name, out definition) ? definition : null;
			}
		}
	}
}
