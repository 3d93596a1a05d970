/*
 * Holds CAN bit-timing values (prescaler, two time segments, jump width and module clock) and
 * keeps Baud, a readable baud rate and sample point string, up to date. Each timing setter clamps
 * its value to the matching Max/Min pair, stores it with change notification, then recomputes
 * Baud. The Max/Min limits default to zero, so they must be assigned before the timing values;
 * otherwise every set clamps to zero.
 */
using System;

/// <summary>
/// 时关参数
/// </summary>
public class BitTimingConfig : ObservableObject
{
    public BitTimingConfig()
    {
        // Field initializers have already run, so Baud starts from the defaults: 120000000 / 3 /
        // (1 + 29 + 10) = 1000000, which gives "1Mbps,采样点75%".
        CalcBaudString();
    }

    private bool _Enable;
    /// <summary>
    /// 设置生效
    /// </summary>
    public bool Enable { get=>_Enable; set=> NotifyPropertyExtensions.SetProperty(this, ref _Enable, value, CreatePropertyChangedAction()); }

#region 标称速率
    /// <summary>
    /// 波特率预分频最大值
    /// </summary>
    public ushort PrescalMax { get; set; }
    /// <summary>
    /// 波特率预分频最小值
    /// </summary>
    public ushort PrescalMin { get; set; }
    private ushort _Prescal = 3;
    /// <summary>
    /// 波特率预分频
    /// </summary>
    public ushort Prescal 
    { 
        get { return _Prescal; }
        set 
        {
            // Max is checked before Min, so if Min exceeds Max the result is Min.
            if (value > PrescalMax)
                value = PrescalMax;
            if (value < PrescalMin)
                value = PrescalMin;
            NotifyPropertyExtensions.SetProperty(this, ref _Prescal, value, CreatePropertyChangedAction()); CalcBaudString(); }
    }


    /// <summary>
    /// 时间段1最大值
    /// </summary>
    public ushort Seg1Max { get; set; }
    /// <summary>
    /// 时间段1最小值
    /// </summary>
    public ushort Seg1Min { get; set; }
    private ushort _Seg1 = 29;
    /// <summary>
    /// 时间段1
    /// </summary>
    public ushort Seg1 
    { 
        get { return _Seg1; }
        set 
        {
            if (value > Seg1Max)
                value = Seg1Max;
            if (value < Seg1Min)
                value = Seg1Min;
            NotifyPropertyExtensions.SetProperty(this, ref _Seg1, value, CreatePropertyChangedAction()); CalcBaudString(); }
    }


    /// <summary>
    /// 时间段2最大值
    /// </summary>
    public ushort Seg2Max { get; set; }
    /// <summary>
    /// 时间段2最小值
    /// </summary>
    public ushort Seg2Min{ get; set; }
    private ushort _Seg2 = 10;
    /// <summary>
    /// 时间段2
    /// </summary>
    public ushort Seg2 
    {
        get { return _Seg2; }
        set 
        {
            if (value > Seg2Max)
                value = Seg2Max;
            if (value < Seg2Min)
                value = Seg2Min;
            NotifyPropertyExtensions.SetProperty(this, ref _Seg2, value, CreatePropertyChangedAction()); CalcBaudString(); }
    }

    /// <summary>
    /// 再同步跳转宽度最大值
    /// </summary>
    public ushort SjwMax { get; set; }
    /// <summary>
    /// 再同步跳转宽度最小值
    /// </summary>
    public ushort SjwMin { get; set; }
    private ushort _Sjw = 4;
    /// <summary>
    /// 再同步跳转宽度
    /// </summary>
    public ushort Sjw 
    {
        get { return _Sjw; }
        set 
        {
            if (value > SjwMax)
                value = SjwMax;
            if (value < SjwMin)
                value = SjwMin;
            // No CalcBaudString call here because Sjw enters neither the baud rate nor the sample
            // point formula.
            NotifyPropertyExtensions.SetProperty(this, ref _Sjw, value, CreatePropertyChangedAction());
        }
    }

    /// <summary>
    /// Unlike the timing values, the clock has no Max/Min clamp.
    /// </summary>
    private uint _CANFDClk = 120000000;
    /// <summary>
    /// CAN通讯模块输入时钟
    /// </summary>
    public uint CANFDClk { get=> _CANFDClk; set { NotifyPropertyExtensions.SetProperty(this, ref _CANFDClk, value, CreatePropertyChangedAction()); CalcBaudString(); } }
#endregion

    private string _Baud="";
    /// <summary>
    /// 波特率结果
    /// </summary>
    public string Baud { get => _Baud; set => NotifyPropertyExtensions.SetProperty(this, ref _Baud, value, CreatePropertyChangedAction()); }

    #region 计算

    private void CalcBaudString()
    {
        string tmpString = "";
        // Guards the division below. With a zero prescaler the method returns early and Baud keeps
        // its previous text.
        if (Prescal == 0)
        {
            tmpString = "";
            return;
        }

#region 波特率
        {
            // A bit is one synchronization quantum plus Seg1 plus Seg2 quanta. Dividing the clock
            // by the prescaler and by that count gives bits per second.
            double val = (double)CANFDClk / Prescal / (1 /*初始段*/ + Seg1 + Seg2);
            // Values below 1000 are shown with no unit. Exactly 1000 falls into the Kbps branch
            // and exactly 1000000 into the Mbps branch. Each is rounded to two decimals.
            if (val<1000)
                tmpString+= (Math.Round(val, 2)).ToString();
            else if(val >= 1000 && val <1000000)
                tmpString += (Math.Round(val / 1000, 2)).ToString() + "Kbps";
            else if(val >= 1000000)
                tmpString += (Math.Round(val / 1000000, 2)).ToString() + "Mbps";
        }
#endregion


        // The sample point is the share of the bit before Seg2. The product is computed as an
        // integer and then divided as a double, e.g. (1 + 29) * 100 / 40 = 75.
        Baud =tmpString +  ",采样点" + /*初始段*/Math.Round((1 + Seg1) * 100 / (double)(1 + Seg1 + Seg2), 2) + "%";
    }
    #endregion
}
