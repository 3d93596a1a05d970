/// <summary>
/// Confirmation asked before MainWindow2's verify step writes and reads back the device's
/// activation data; OK gives DialogResult true.
/// </summary>
public class DialogWindow : MessageDialog
{
    public DialogWindow() : base("验证提示", "是否对仪器进行 DNA 校验？", true)
    {
    }
}
