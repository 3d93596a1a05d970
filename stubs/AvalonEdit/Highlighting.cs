// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting: the highlighting definition type,
// and the manager that the program hands to the loader as its resolver. No definitions are
// registered with it.
namespace ICSharpCode.AvalonEdit.Highlighting
{
	/// <summary>A syntax highlighting definition.</summary>
	public interface IHighlightingDefinition
	{
	}

	/// <summary>What a loader asks for the definitions a definition refers to.</summary>
	public interface IHighlightingDefinitionReferenceResolver
	{
	}

	public class HighlightingManager : IHighlightingDefinitionReferenceResolver
	{
		private static readonly HighlightingManager instance = new HighlightingManager();

		public static HighlightingManager Instance
		{
			get { return instance; }
		}
	}
}
