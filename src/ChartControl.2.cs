using System;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    protected override void OnMouseLeave(EventArgs b)
    {
        IsHot = false;
        IsOverHandle = false;
        IsPressed = false;
        IsMoving = false;
        ArrangeItems(false);
        // Raised last so MouseLeave subscribers see cleared states and rearranged items.
        base.OnMouseLeave(b);
    }
}
