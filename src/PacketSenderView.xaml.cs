using System.Windows;
using System.Windows.Controls;
using publicType;

public partial class PacketSenderView : UserControl
{
    public PacketSendL1 Packet;

    public delegate void PacketSendHandler(PacketSendL1 packet);

    private int id = 1;

    public PacketSenderView(int id = 1)
    {
        InitializeComponent();
        this.id = id;
    }

    private void OnValueNameClick(object sender, RoutedEventArgs e)
    {
        // Only clicks from buttons bound to a ValueNameClass count; the click selects that entry,
        // then raises PacketSent with the current Packet.
        ValueNameClass item = (e.OriginalSource as System.Windows.Controls.Button)?.DataContext as ValueNameClass;
        if (item != null)
        {
            ValueNameBox.SelectedItem = item;

            if (PacketSent != null)
            {
                PacketSent(Packet);
            }
        }
    }

    public event PacketSendHandler PacketSent;
}
