/*
 * Value–name pair with change notification, used as one entry of ContentCreateCtrlL3's VNEnum
 * list; Name starts empty rather than null.
 */
namespace publicType
{
    public class ValueNameClass : ObservableObject
    {
        private ulong _Value;

        public ulong Value
        {
            get => _Value; set => this.SetProperty(ref _Value, value, CreatePropertyChangedAction());
        }
        private string _Name = "";

        public string Name
        {
            get => _Name; set => this.SetProperty(ref _Name, value, CreatePropertyChangedAction());
        }
    }
}
