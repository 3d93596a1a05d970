using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

public static class VisualTreeHelpers
{
	/// <summary>
	/// Recurses up the visual parent chain starting from the parent, so the element itself is never
	/// returned; returns null when no ancestor is a T.
	/// </summary>
	public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
	{
		DependencyObject parent = GetParentVisual(element);
		if (parent == null)
		{
			return default(T);
		}
		if (parent is T)
		{
			return (T)parent;
		}
		return FindAncestor<T>(parent);
	}

	public static T FindDescendant<T>(DependencyObject element) where T : Visual
	{
		if (element == null)
		{
			return default(T);
		}
		// Each child is tested before its subtree, so the result is the first T in depth-first
		// pre-order; the element itself is not tested.
		for (int i = 0; i < GetChildCount(element); i++)
		{
			DependencyObject child = GetChildVisual(element, i);
			if (child != null && child is T)
			{
				return (T)child;
			}
			// Returning inside the loop takes only the first lazily produced match, so the rest of
			// that subtree is not walked.
			foreach (T descendant in EnumerateChildren<T>(child))
			{
				return descendant;
			}
		}
		return default(T);
	}

	public static T FindNamedDescendant<T>(DependencyObject element, string name) where T : FrameworkElement
	{
		if (element == null)
		{
			return default(T);
		}
		for (int i = 0; i < GetChildCount(element); i++)
		{
			DependencyObject child = GetChildVisual(element, i);
			// Names are compared with string.Equals, which is ordinal and case-sensitive.
			if (child != null && child is T && NamesEqual(GetElementName((T)child), name))
			{
				return (T)child;
			}
			foreach (T descendant in EnumerateChildren<T>(child))
			{
				if (NamesEqual(GetElementName(descendant), name))
				{
					return descendant;
				}
			}
		}
		return default(T);
	}

	/// <summary>
	/// Lazy depth-first pre-order over the whole subtree, not just direct children; a null element
	/// yields nothing.
	/// </summary>
	public static IEnumerable<T> EnumerateChildren<T>(DependencyObject element) where T : DependencyObject
	{
		if (element != null)
		{
			for (int i = 0; i < GetChildCount(element); i++)
			{
				DependencyObject child = GetChildVisual(element, i);
				if (child != null && child is T)
				{
					yield return (T)child;
				}
				foreach (T descendant in EnumerateChildren<T>(child))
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
