/*
 * Wraps a Slider with minus and plus buttons and reports value changes to listeners through
 * Packet. Each change of the slider after the control has loaded starts a 15 ms one-shot timer.
 * When it elapses, ReportValue runs on the UI thread, pushes the slider's value into its binding
 * source and then raises ValueChanged. Handlers on the slider's thumb, hooked in the constructor,
 * let a drag begin when a pressed pointer moves onto the thumb, and record whether a drag is under
 * way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

/// <summary>
/// ValueSliderControl.xaml 的交互逻辑
/// </summary>
public partial class ValueSliderControl : UserControl
{
    public delegate void PacketHandler(publicType.PacketSendL1 packet);

    public ValueSliderControl()
    {
        InitializeComponent();

        // The template must be applied here, before Loaded, or FindName can't find PART_Track and
        // the Thumb lookup fails.
        ValueSlider.ApplyTemplate();
        System.Windows.Controls.Primitives.Thumb thumb =
            (ValueSlider.Template.FindName("PART_Track", ValueSlider) as System.Windows.Controls.Primitives.Track
            ).Thumb;

        thumb.MouseEnter += new MouseEventHandler(Thumb_MouseEnter);
        thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(Thumb_DragStarted);
        thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(Thumb_DragCompleted);

        // System.Timers raises Elapsed on a pool thread, which is why its handler marshals to the
        // Dispatcher; with AutoReset false each Start fires once.
        valueChangedTimer = new System.Timers.Timer(15) { AutoReset = false };
        valueChangedTimer.Elapsed += new System.Timers.ElapsedEventHandler(ValueChangedTimer_Elapsed);

        Loaded += new RoutedEventHandler(ValueSliderControl_Loaded);
    }

    //控件
    public publicType.PacketSendL1 Packet;
    private System.Timers.Timer valueChangedTimer;//拖动条改变值时,防止频繁触发的时间间隔

    private bool isDragging = false;//控制真实值变化事件是否执行
    private bool isLoaded = false;//控制过渡值变化事件是否执行

    //回调函数
    public event PacketHandler ValueChanged;//当值改变时返回的传感器数据集

    /// <summary>
    /// 回车时清除数值输入框的焦点(此函数用于数值输入框中key事件)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void InputBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Both the logical focus in the box's focus scope and keyboard focus are cleared;
            // clearing only one would leave the box focused in the other sense.
            DependencyObject scope = FocusManager.GetFocusScope((TextBox)sender);
            FocusManager.SetFocusedElement(scope, null);//焦点丢失
            Keyboard.ClearFocus();
        }
    }

    /// <summary>
    /// 鼠标操作结果为左键按下
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Thumb_MouseEnter(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            if (e.MouseDevice.Captured != null)
            {
                // A left button already down with the mouse captured elsewhere means the press
                // began off the thumb. A synthetic left-button-down raised on the thumb lets the
                // thumb's own handling start a drag from here.
                MouseButtonEventArgs args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left) { RoutedEvent = Control.MouseLeftButtonDownEvent };
                (sender as System.Windows.Controls.Primitives.Thumb).RaiseEvent(args);

                ValueSlider.Focus();
            }
        }
    }

    /// <summary>
    /// 数值框正在改变设置
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Value changes made during setup and initial binding arrive before Loaded and are
        // ignored, so no packet is sent for them.
        if (isLoaded == true)
        {
            valueChangedTimer.Start();
        }
    }

    /// <summary>
    /// 定时器函数,回传传感器值
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValueChangedTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        this.Dispatcher.Invoke(new Action(ReportValue));
    }
    /// <summary>
    /// 滑动条开始滑动,单次置真
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
    {
        isDragging = true;
    }
    /// <summary>
    /// 滑动条完成滑动，单次置假
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        isDragging = false;
    }

    /// <summary>
    /// 加载事件完成,置真,回调置真
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ValueSliderControl_Loaded(object sender, RoutedEventArgs e)
    {
        isLoaded = true;
    }

    /// <summary>
    /// 配置命令回传
    /// </summary>
    private void ReportValue()
    {
        BindingExpression binding = ValueSlider.GetBindingExpression(Slider.ValueProperty);
        if (binding != null)
        {// 强制写入变量
            // Listeners get Packet only after the slider's value is in the bound source; with no
            // binding nothing is written or raised.
            binding.UpdateSource();
            if (ValueChanged != null)
            {
                ValueChanged(Packet);
            }
        }
    }

    /// <summary>
    /// 组件数值的减少
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btn_sub_Click(object sender, RoutedEventArgs e)
    {
        // Each click moves one tick. The Slider coerces the result into its Minimum to Maximum
        // range, and the change reaches listeners through the timer like a drag does. Example:
        // Value 5 with TickFrequency 0.5 becomes 4.5.
        ValueSlider.Value -= ValueSlider.TickFrequency;
    }
    /// <summary>
    /// 组件数值的增加
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btn_add_Click(object sender, RoutedEventArgs e)
    {
        ValueSlider.Value += ValueSlider.TickFrequency;
    }
}
