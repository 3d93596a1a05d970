using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// One curve of ChartControl. MinValues holds every raw value, MaxValues the raw values waiting for a
/// full bucket, YValues the points drawn; Width and Height are the largest and smallest raw value.
/// </summary>
public class DataSeries
{
	public List<double> XValues;
	public List<double> YValues;
	public List<double> MinValues;
	public List<double> MaxValues;
	public string Title;
	public Color Tint;
	public ChartStyle Axis;
	public bool IsVisible;
	public int Priority;
	public double Width;
	public double Height;
}
