// Stands in for gong-wpf-dragdrop's handler interfaces (GongSolutions.Wpf.DragDrop): what a drop
// handler is told about a drag, and what it answers.
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
	/// <summary>Handles drags over, and drops on, an element registered as a drop target.</summary>
	public interface IDropTarget
	{
		/// <summary>A drag that the handler may take has entered the target.</summary>
		void DropHint(IDropHintInfo dropHintInfo);

		void DragEnter(IDropInfo dropInfo);

		/// <summary>Sets dropInfo.Effects to what a drop here would do (None refuses it).</summary>
		void DragOver(IDropInfo dropInfo);

		void DragLeave(IDropInfo dropInfo);

		void Drop(IDropInfo dropInfo);
	}

	/// <summary>The item being dragged and the collection it comes from.</summary>
	public interface IDragInfo
	{
		IEnumerable SourceCollection { get; }

		object SourceItem { get; }
	}

	/// <summary>A drag over a drop target: where the item would go and what a drop would do.</summary>
	public interface IDropInfo
	{
		/// <summary>The drag, or null when the data does not come from a registered drag source.</summary>
		IDragInfo DragInfo { get; }

		IEnumerable TargetCollection { get; }

		/// <summary>The index in TargetCollection before which the item would be put.</summary>
		int InsertIndex { get; }

		DragDropEffects Effects { get; set; }
	}

	public interface IDropHintInfo
	{
	}
}
