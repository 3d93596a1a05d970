/*
 * Holds a list of curve channels, two flags that both start true, and HexByteData, which starts as
 * an empty array rather than null. CurveChannelList is a public field created once: adding or
 * removing entries notifies through the collection, but replacing the field raises no property
 * change.
 */
using System.Collections.ObjectModel;

namespace publicType
{
    public class CurveChannelMessageSend : ObservableObject
    {
        public ObservableCollection<CurveChannelInfo> CurveChannelList = new ObservableCollection<CurveChannelInfo>();

        private bool _TimeAsIndex = true;

        public bool TimeAsIndex
        {
            get => _TimeAsIndex;
            set => this.SetProperty(ref _TimeAsIndex, value, CreatePropertyChangedAction());
        }

        private bool _CurveOrderByChannel = true;

        public bool CurveOrderByChannel
        {
            get => _CurveOrderByChannel;
            set => this.SetProperty(ref _CurveOrderByChannel, value, CreatePropertyChangedAction());
        }

        private byte[] _HexByteData = new byte[] { };

        public byte[] HexByteData
        {
            get => _HexByteData;
            set => this.SetProperty(ref _HexByteData, value, CreatePropertyChangedAction());
        }

    }
}
