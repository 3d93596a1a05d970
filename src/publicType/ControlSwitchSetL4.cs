/*
 * Holds the byte values for a switch editor's on and off states, 1 and 0 by default, with change
 * notification on each.
 */
namespace publicType
{
    public class ControlSwitchSetL4 : ObservableObject
    {
        private byte _On = 1;
        public byte On
        {
            get => _On;
            set => this.SetProperty(ref _On, value, CreatePropertyChangedAction());
        }

        private byte _Off = 0;
        public byte Off
        {
            get => _Off;
            set => this.SetProperty(ref _Off, value, CreatePropertyChangedAction());
        }
    }
}
