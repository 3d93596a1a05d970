// Stands in for Dragablz's Dragablz.TabablzControl and its callback types: a TabControl whose tabs
// carry a close button. Closing a tab (by that button or by CloseItem) first calls
// ClosingItemCallback; SelectItem and CloseItem find the control that holds the item.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Dragablz
{
	/// <summary>Called before a tab of a TabablzControl closes.</summary>
	public delegate void ItemActionCallback(ItemActionCallbackArgs<TabablzControl> args);

	/// <summary>The tab an ItemActionCallback acts on.</summary>
	public class ItemActionCallbackArgs<TOwner> where TOwner : FrameworkElement
	{
		public ItemActionCallbackArgs(DragablzItem dragablzItem)
		{
			DragablzItem = dragablzItem;
		}

		public DragablzItem DragablzItem { get; private set; }
	}

	/// <summary>A tab of a TabablzControl; Content is the item the tab shows.</summary>
	public class DragablzItem
	{
		public DragablzItem(object content)
		{
			Content = content;
		}

		public object Content { get; private set; }
	}

	public class TabablzControl : TabControl
	{
		public static readonly DependencyProperty ClosingItemCallbackProperty = DependencyProperty.Register("ClosingItemCallback", typeof(ItemActionCallback), typeof(TabablzControl), new PropertyMetadata(null));

		private static readonly List<WeakReference<TabablzControl>> instances = new List<WeakReference<TabablzControl>>();

		private static DataTemplate closableHeader;

		public TabablzControl()
		{
			lock (instances)
			{
				instances.RemoveAll(delegate(WeakReference<TabablzControl> reference)
				{
					TabablzControl control;
					return !reference.TryGetTarget(out control);
				});
				instances.Add(new WeakReference<TabablzControl>(this));
			}
		}

		public ItemActionCallback ClosingItemCallback
		{
			get { return (ItemActionCallback)GetValue(ClosingItemCallbackProperty); }
			set { SetValue(ClosingItemCallbackProperty, value); }
		}

		/// <summary>Selects the item in the TabablzControl that holds it.</summary>
		public static void SelectItem(object item)
		{
			TabablzControl owner = FindOwner(item);
			if (owner != null)
			{
				owner.SelectedItem = item;
			}
		}

		/// <summary>Closes the item's tab in the TabablzControl that holds it.</summary>
		public static void CloseItem(object item)
		{
			TabablzControl owner = FindOwner(item);
			if (owner != null)
			{
				owner.Close(item);
			}
		}

		private static TabablzControl FindOwner(object item)
		{
			lock (instances)
			{
				foreach (WeakReference<TabablzControl> reference in instances)
				{
					TabablzControl control;
					if (reference.TryGetTarget(out control) && control.Items.Contains(item))
					{
						return control;
					}
				}
			}
			return null;
		}

		private void Close(object item)
		{
			ItemActionCallback callback = ClosingItemCallback;
			if (callback != null)
			{
				callback(new ItemActionCallbackArgs<TabablzControl>(new DragablzItem(item)));
			}
			// These args have no Cancel, so the item is always removed once the callback returns;
			// Dragablz's ItemActionCallbackArgs has Cancel, which lets a closing callback keep the
			// tab.
			Items.Remove(item);
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			TabItem tab = element as TabItem;
			if (tab != null && tab.HeaderTemplate == null && tab.HeaderTemplateSelector == null)
			{
				// Every tab without its own header template gets a close button here, whereas
				// Dragablz shows its default close button only when ShowDefaultCloseButton is set.
				tab.HeaderTemplate = GetClosableHeader();
			}
		}

		// The tab's header followed by a close button.
		private static DataTemplate GetClosableHeader()
		{
			if (closableHeader == null)
			{
				FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
				header.SetBinding(ContentPresenter.ContentProperty, new Binding());
				header.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
				FrameworkElementFactory close = new FrameworkElementFactory(typeof(Button));
				close.SetValue(ContentControl.ContentProperty, "\u00D7");
				close.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
				close.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));
				close.SetValue(Control.BackgroundProperty, Brushes.Transparent);
				close.SetValue(Control.BorderThicknessProperty, new Thickness(0));
				close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnCloseButtonClick));
				FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
				panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
				panel.AppendChild(header);
				panel.AppendChild(close);
				closableHeader = new DataTemplate();
				closableHeader.VisualTree = panel;
				closableHeader.Seal();
			}
			return closableHeader;
		}

		private static void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			DependencyObject element = (DependencyObject)sender;
			while (element != null && !(element is TabItem))
			{
				element = VisualTreeHelper.GetParent(element);
			}
			if (element == null)
			{
				return;
			}
			TabablzControl owner = ItemsControlFromItemContainer(element) as TabablzControl;
			if (owner != null)
			{
				owner.Close(owner.ItemContainerGenerator.ItemFromContainer(element));
			}
			e.Handled = true;
		}
	}
}
