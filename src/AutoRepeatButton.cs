using System;
using System.Windows.Controls;
using System.Windows.Input;

public class AutoRepeatButton : Button
{
    System.Threading.Timer timer;  //计时（定时）器
    volatile bool pressed;

    public AutoRepeatButton()
    {
        timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTimerTick), null, System.Threading.Timeout.Infinite, 0);
        timer.Change(System.Threading.Timeout.Infinite, 0);  //停止
    }

    //BUTTON按下
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        //启动计时器，350毫秒后进入委托函数OnTimerTick(object state)
        pressed = true;
        timer.Change(350, 0);
        base.OnPreviewMouseLeftButtonDown(e);
    }

    //BUTTON抬起
    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        pressed = false;
        timer.Change(System.Threading.Timeout.Infinite, 0); //关闭定时器
        base.OnPreviewMouseLeftButtonUp(e);
    }

    //子线程
    private void OnTimerTick(object state)
    {
        // Re-arm as a one-shot before clicking, so holding the button repeats every 30 ms after
        // the first 350 ms delay. A callback already running at release sees pressed cleared on
        // its next run and stops there.
        if (!pressed) return;
        timer.Change(30, 0);
        // The timer callback runs on a pool thread, so OnClick is invoked on the UI thread.
        Dispatcher.Invoke(new Action(OnClick));
    }
}
