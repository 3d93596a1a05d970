namespace publicType
{
    /// <summary>
    /// Holds an int option list, which is null until set.
    /// </summary>
    public class ContentCntSetL3 : ViewModelBase
    {

        private int[] _OptSelectArray;
        public int[] OptSelectArray
        {
            get => _OptSelectArray;
            set => this.MutateVerbose(ref _OptSelectArray, value, RaisePropertyChanged());

        }

    }
}
