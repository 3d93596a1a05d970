/// <summary>
/// The field panel that BuildControls makes for a Checkbox field: BitFlagsControl (header, value
/// box and one box per bit, sending its packet on a click) under the event name the panel
/// builder uses, where each box sets or clears its own bit.
/// </summary>
public class TextFieldControl : BitFlagsControl
{
    public TextFieldControl(int bytes = 1) : base(bytes)
    {
        oneOfMany = false;
    }

    public event PacketSendHandler ValueChanged
    {
        add { PacketSent += value; }
        remove { PacketSent -= value; }
    }
}
