/// <summary>
/// Buttons the notice box offers; Yes is a notice the user only acknowledges.
/// </summary>
internal enum MsgBoxBtnMode
{
    Yes
}

/// <summary>
/// Shows a server notice row (kept locally by Telemetry) to the user.
/// </summary>
internal static class MsgBox
{
    internal static void Show(publicType.HttpSoftInfoRows row, MsgBoxBtnMode mode)
    {
        Lengths.ShowMessage("提示", row.title);
    }
}
