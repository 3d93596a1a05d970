/// <summary>
/// How ChartControl draws a series; the curve window's line-style combo gives 0..2 in this order.
/// </summary>
public enum ChartStyle
{
	None = 0,
	Line = 1,
	Scatter = 2
}
