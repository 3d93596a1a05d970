using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// One curve of ChartControl. RawValues holds every raw value, PendingValues the raw values waiting for a
/// full bucket, YValues the points drawn; Highest and Lowest are the largest and smallest raw value.
/// </summary>
public class DataSeries
{
	public List<double> XValues;
	public List<double> YValues;
	public List<double> RawValues;
	public List<double> PendingValues;
	public string Title;
	public Color Tint;
	public ChartStyle Style;
	public bool IsVisible;
	public int AxisIndex;
	public double Highest;
	public double Lowest;
}
