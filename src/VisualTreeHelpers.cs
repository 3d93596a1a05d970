using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

public static class VisualTreeHelpers
{
	/// <summary>
	/// Recurses up the visual parent chain starting from the parent, so the element itself is never
	/// returned; returns null when no ancestor is a T0.
	/// </summary>
	public static T0 FindAncestor<T0>(DependencyObject element) where T0 : DependencyObject
	{
		DependencyObject parent = GetParentVisual(element);
		if (parent == null)
		{
			return default(T0);
		}
		if (parent is T0)
		{
			return (T0)parent;
		}
		return FindAncestor<T0>(parent);
	}

	public static T0 FindDescendant<T0>(DependencyObject element) where T0 : Visual
	{
		if (element == null)
		{
			return default(T0);
		}
		// Each child is tested before its subtree, so the result is the first T0 in depth-first
		// pre-order; the element itself is not tested.
		for (int i = 0; i < GetChildCount(element); i++)
		{
			DependencyObject child = GetChildVisual(element, i);
			if (child != null && child is T0)
			{
				return (T0)child;
			}
			// Returning inside the loop takes only the first lazily produced match, so the rest of
			// that subtree is not walked.
			foreach (T0 descendant in EnumerateChildren<T0>(child))
			{
				return descendant;
			}
		}
		return default(T0);
	}

	public static T0 FindNamedDescendant<T0>(DependencyObject element, string name) where T0 : FrameworkElement
	{
		if (element == null)
		{
			return default(T0);
		}
		for (int i = 0; i < GetChildCount(element); i++)
		{
			DependencyObject child = GetChildVisual(element, i);
			// Names are compared with string.Equals, which is ordinal and case-sensitive.
			if (child != null && child is T0 && NamesEqual(GetElementName((T0)child), name))
			{
				return (T0)child;
			}
			foreach (T0 descendant in EnumerateChildren<T0>(child))
			{
				if (NamesEqual(GetElementName(descendant), name))
				{
					return descendant;
				}
			}
		}
		return default(T0);
	}

	/// <summary>
	/// Lazy depth-first pre-order over the whole subtree, not just direct children; a null element
	/// yields nothing.
	/// </summary>
	public static IEnumerable<T0> EnumerateChildren<T0>(DependencyObject element) where T0 : DependencyObject
	{
		if (element != null)
		{
			for (int i = 0; i < GetChildCount(element); i++)
			{
				DependencyObject child = GetChildVisual(element, i);
				if (child != null && child is T0)
				{
					yield return (T0)child;
				}
				foreach (T0 descendant in EnumerateChildren<T0>(child))
				{
					yield return descendant;
				}
			}
		}
	}

	internal static DependencyObject GetParentVisual(DependencyObject element)
	{
		return VisualTreeHelper.GetParent(element);
	}

	internal static DependencyObject GetChildVisual(DependencyObject element, int index)
	{
		return VisualTreeHelper.GetChild(element, index);
	}

	internal static int GetChildCount(DependencyObject element)
	{
		return VisualTreeHelper.GetChildrenCount(element);
	}

	internal static string GetElementName(FrameworkElement element)
	{
		return element.Name;
	}

	internal static bool NamesEqual(string first, string second)
	{
		return first.Equals(second);
	}
}
