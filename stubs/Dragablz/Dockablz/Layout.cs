// Stands in for Dragablz's Dragablz.Dockablz.Layout: holds a TabablzControl and tiles its tabs:
// all in that one control (Single), or each in a control of its own, in one column (SingleCol) or
// two columns (DoubleCol).
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Dragablz.Dockablz
{
	public class Layout : ContentControl
	{
		public enum TileType
		{
			Single,
			SingleCol,
			DoubleCol
		}

		// The TabablzControl the layout was given; it stays the first pane, and takes all tabs back on
		// Single.
		private TabablzControl root;

		// The controls made for the other panes while tiled.
		private readonly List<TabablzControl> panes = new List<TabablzControl>();

		public void Tile(TileType tileType)
		{
			if (root == null)
			{
				root = Content as TabablzControl;
				if (root == null)
				{
					return;
				}
			}
			object selected = root.SelectedItem;
			List<object> items = new List<object>();
			panes.Insert(0, root);
			foreach (TabablzControl pane in panes)
			{
				foreach (object item in pane.Items)
				{
					items.Add(item);
				}
				pane.Items.Clear();
			}
			panes.Clear();
			// The panes leave the grid of the last tiling, so that they can be placed again.
			Panel tiled = Content as Panel;
			if (tiled != null)
			{
				tiled.Children.Clear();
			}
			Content = null;
			if (tileType == TileType.Single)
			{
				foreach (object item in items)
				{
					root.Items.Add(item);
				}
				root.SelectedItem = (selected != null) ? selected : (items.Count != 0 ? items[0] : null);
				Content = root;
				return;
			}
			UniformGrid grid = new UniformGrid();
			grid.Columns = (tileType == TileType.SingleCol) ? 1 : 2;
			grid.Children.Add(root);
			for (int i = 0; i < items.Count; i++)
			{
				TabablzControl pane = root;
				if (i != 0)
				{
					pane = new TabablzControl();
					pane.ClosingItemCallback = root.ClosingItemCallback;
					grid.Children.Add(pane);
					panes.Add(pane);
				}
				pane.Items.Add(items[i]);
				pane.SelectedIndex = 0;
			}
			Content = grid;
		}
	}
}
