using System.Drawing;

/// <summary>
/// One row of ChartControl's cursor read-out: a series row gets a bar in its colour (IsSelected) and a
/// marker when its point is near the mouse (IsLocked).
/// </summary>
public class LabelItem
{
	public string Text;
	public bool IsSelected;
	public Color Foreground;
	public bool IsLocked;

	public LabelItem(string text, bool isSelected, Color foreground, bool isLocked)
	{
		Text = text;
		IsSelected = isSelected;
		Foreground = foreground;
		IsLocked = isLocked;
	}
}
