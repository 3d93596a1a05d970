using System.Drawing;

/// <summary>
/// One row of ChartControl's cursor read-out: a series row gets a bar in its colour (IsSeriesRow) and a
/// marker when its point is near the mouse (IsNearMouse).
/// </summary>
public class LabelItem
{
	public string Text;
	public bool IsSeriesRow;
	public Color Foreground;
	public bool IsNearMouse;

	public LabelItem(string text, bool isSeriesRow, Color foreground, bool isNearMouse)
	{
		Text = text;
		IsSeriesRow = isSeriesRow;
		Foreground = foreground;
		IsNearMouse = isNearMouse;
	}
}
