using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Where ChartControl.DrawReadOut draws the cursor line and the read-out box.
/// </summary>
public class SelectionState
{
	public Point BoxLocation;
	public Point MouseLocation;
	public Rectangle Bounds;
	public List<LabelItem> Labels;
	public Point StartPoint;
	public Point EndPoint;
	public bool IsActive;
}
