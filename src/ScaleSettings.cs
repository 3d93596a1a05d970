/// <summary>
/// One vertical axis of ChartControl: its value range and the tick layout ArrangeItems derives from it.
/// </summary>
public class ScaleSettings
{
	public double Maximum = 10.0;
	public double Minimum = -10.0;
	public double Scale;
	public int StartIndex;
	public int EndIndex;
	public uint WholeRange;
	public uint TickStep;
}
