namespace publicType
{
    /// <summary>
    /// One value and name pair in an Enum control's list. Name starts empty, not null.
    /// </summary>
    public class ValueNameClass : ViewModelBase
    {
        private ulong _Value;

        public ulong Value
        {
            get => _Value; set => this.MutateVerbose(ref _Value, value, RaisePropertyChanged());
        }
        private string _Name = "";

        public string Name
        {
            get => _Name; set => this.MutateVerbose(ref _Name, value, RaisePropertyChanged());
        }
    }
}
