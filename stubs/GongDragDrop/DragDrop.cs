// Stands in for gong-wpf-dragdrop's GongSolutions.Wpf.DragDrop.DragDrop: the attached properties
// IsDragSource, IsDropTarget and DropHandler that let the items of an ItemsControl be dragged with
// the mouse and dropped on a list, and the default handler, which moves a dragged item to the drop
// position within its own collection.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
	public static class DragDrop
	{
		public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

		public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

		public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

		private const string DataFormat = "GongSolutions.Wpf.DragDrop";

		private static readonly IDropTarget defaultDropHandler = new DefaultHandler();

		// The item under the mouse since the left button went down on a drag source.
		private static DragInfo pendingDrag;

		private static Point dragStart;

		public static IDropTarget DefaultDropHandler
		{
			get { return defaultDropHandler; }
		}

		public static bool GetIsDragSource(UIElement target)
		{
			return (bool)target.GetValue(IsDragSourceProperty);
		}

		public static void SetIsDragSource(UIElement target, bool value)
		{
			target.SetValue(IsDragSourceProperty, value);
		}

		public static bool GetIsDropTarget(UIElement target)
		{
			return (bool)target.GetValue(IsDropTargetProperty);
		}

		public static void SetIsDropTarget(UIElement target, bool value)
		{
			target.SetValue(IsDropTargetProperty, value);
		}

		public static IDropTarget GetDropHandler(UIElement target)
		{
			return (IDropTarget)target.GetValue(DropHandlerProperty);
		}

		public static void SetDropHandler(UIElement target, IDropTarget value)
		{
			target.SetValue(DropHandlerProperty, value);
		}

		private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ItemsControl source = d as ItemsControl;
			if (source == null)
			{
				return;
			}
			source.PreviewMouseLeftButtonDown -= OnSourceMouseDown;
			source.PreviewMouseMove -= OnSourceMouseMove;
			if ((bool)e.NewValue)
			{
				source.PreviewMouseLeftButtonDown += OnSourceMouseDown;
				source.PreviewMouseMove += OnSourceMouseMove;
			}
		}

		private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIElement target = d as UIElement;
			if (target == null)
			{
				return;
			}
			target.PreviewDragEnter -= OnTargetDragEnter;
			target.PreviewDragOver -= OnTargetDragOver;
			target.PreviewDragLeave -= OnTargetDragLeave;
			target.PreviewDrop -= OnTargetDrop;
			target.AllowDrop = (bool)e.NewValue;
			if ((bool)e.NewValue)
			{
				target.PreviewDragEnter += OnTargetDragEnter;
				target.PreviewDragOver += OnTargetDragOver;
				target.PreviewDragLeave += OnTargetDragLeave;
				target.PreviewDrop += OnTargetDrop;
			}
		}

		private static IEnumerable GetCollection(ItemsControl itemsControl)
		{
			return itemsControl.ItemsSource ?? itemsControl.Items;
		}

		private static void OnSourceMouseDown(object sender, MouseButtonEventArgs e)
		{
			ItemsControl source = (ItemsControl)sender;
			pendingDrag = null;
			DependencyObject container = ItemsControl.ContainerFromElement(source, e.OriginalSource as DependencyObject);
			if (container != null)
			{
				pendingDrag = new DragInfo(GetCollection(source), source.ItemContainerGenerator.ItemFromContainer(container));
				dragStart = e.GetPosition(source);
			}
		}

		private static void OnSourceMouseMove(object sender, MouseEventArgs e)
		{
			ItemsControl source = (ItemsControl)sender;
			if (pendingDrag == null || e.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}
			Vector moved = e.GetPosition(source) - dragStart;
			if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
			{
				return;
			}
			DragInfo dragInfo = pendingDrag;
			pendingDrag = null;
			System.Windows.DragDrop.DoDragDrop(source, new DataObject(DataFormat, dragInfo), DragDropEffects.Move);
		}

		private static DropInfo CreateDropInfo(object sender, DragEventArgs e)
		{
			IDragInfo dragInfo = e.Data.GetDataPresent(DataFormat) ? (IDragInfo)e.Data.GetData(DataFormat) : null;
			ItemsControl target = sender as ItemsControl;
			if (target == null)
			{
				return new DropInfo(dragInfo, null, 0);
			}
			// Before the item under the mouse, or after it when the mouse is on its lower half; after
			// the last item when the mouse is on no item.
			int insertIndex = target.Items.Count;
			FrameworkElement container = ItemsControl.ContainerFromElement(target, e.OriginalSource as DependencyObject) as FrameworkElement;
			if (container != null)
			{
				insertIndex = target.ItemContainerGenerator.IndexFromContainer(container);
				// Only the vertical half of the item decides before or after here; gong also uses
				// the horizontal midpoint when the items are laid out horizontally.
				if (e.GetPosition(container).Y > container.ActualHeight / 2)
				{
					insertIndex++;
				}
			}
			return new DropInfo(dragInfo, GetCollection(target), insertIndex);
		}

		private static IDropTarget GetHandler(object sender)
		{
			return GetDropHandler((UIElement)sender) ?? defaultDropHandler;
		}

		private static void OnTargetDragEnter(object sender, DragEventArgs e)
		{
			DropInfo dropInfo = CreateDropInfo(sender, e);
			IDropTarget handler = GetHandler(sender);
			handler.DropHint(new DropHintInfo());
			handler.DragEnter(dropInfo);
			handler.DragOver(dropInfo);
			e.Effects = dropInfo.Effects;
			e.Handled = true;
		}

		private static void OnTargetDragOver(object sender, DragEventArgs e)
		{
			DropInfo dropInfo = CreateDropInfo(sender, e);
			GetHandler(sender).DragOver(dropInfo);
			e.Effects = dropInfo.Effects;
			e.Handled = true;
		}

		private static void OnTargetDragLeave(object sender, DragEventArgs e)
		{
			GetHandler(sender).DragLeave(CreateDropInfo(sender, e));
			e.Handled = true;
		}

		private static void OnTargetDrop(object sender, DragEventArgs e)
		{
			GetHandler(sender).Drop(CreateDropInfo(sender, e));
			e.Handled = true;
		}

		private sealed class DragInfo : IDragInfo
		{
			public DragInfo(IEnumerable sourceCollection, object sourceItem)
			{
				SourceCollection = sourceCollection;
				SourceItem = sourceItem;
			}

			public IEnumerable SourceCollection { get; private set; }

			public object SourceItem { get; private set; }
		}

		private sealed class DropInfo : IDropInfo
		{
			public DropInfo(IDragInfo dragInfo, IEnumerable targetCollection, int insertIndex)
			{
				DragInfo = dragInfo;
				TargetCollection = targetCollection;
				InsertIndex = insertIndex;
				Effects = DragDropEffects.None;
			}

			public IDragInfo DragInfo { get; private set; }

			public IEnumerable TargetCollection { get; private set; }

			public int InsertIndex { get; private set; }

			public DragDropEffects Effects { get; set; }
		}

		private sealed class DropHintInfo : IDropHintInfo
		{
		}

		/// <summary>Moves a dragged item to the drop position within the collection it came from.</summary>
		private sealed class DefaultHandler : IDropTarget
		{
			public void DropHint(IDropHintInfo dropHintInfo)
			{
			}

			public void DragEnter(IDropInfo dropInfo)
			{
			}

			public void DragOver(IDropInfo dropInfo)
			{
				dropInfo.Effects = (GetMovableList(dropInfo) != null) ? DragDropEffects.Move : DragDropEffects.None;
			}

			public void DragLeave(IDropInfo dropInfo)
			{
			}

			public void Drop(IDropInfo dropInfo)
			{
				IList list = GetMovableList(dropInfo);
				if (list == null)
				{
					return;
				}
				object item = dropInfo.DragInfo.SourceItem;
				int oldIndex = list.IndexOf(item);
				int newIndex = dropInfo.InsertIndex;
				// Taking the item out first shifts the places after it down by one.
				if (oldIndex < newIndex)
				{
					newIndex--;
				}
				if (oldIndex < 0 || newIndex == oldIndex)
				{
					return;
				}
				list.RemoveAt(oldIndex);
				list.Insert(Math.Min(newIndex, list.Count), item);
			}

			private static IList GetMovableList(IDropInfo dropInfo)
			{
				IList list = dropInfo.TargetCollection as IList;
				// This handler accepts a drop only within the collection the item came from,
				// whereas gong's DefaultDropHandler also moves an item into a different list and
				// takes it out of the source.
				if (dropInfo.DragInfo == null || list == null || list.IsReadOnly || list.IsFixedSize || dropInfo.DragInfo.SourceCollection != dropInfo.TargetCollection || !list.Contains(dropInfo.DragInfo.SourceItem))
				{
					return null;
				}
				return list;
			}
		}
	}
}
