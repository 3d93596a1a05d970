namespace publicType
{
    /// <summary>
    /// Holds an int option list, which is null until set.
    /// </summary>
    public class ContentCntSetL3 : ObservableObject
    {
        /// <summary>
        /// How a field's byte count is set: by the field's own bytes, specified by the user, or
        /// by the frame's data length. The field tables share these instances.
        /// </summary>
        public static readonly ContentCntSetL3 DataByte = new ContentCntSetL3();
        public static readonly ContentCntSetL3 Specified = new ContentCntSetL3();
        public static readonly ContentCntSetL3 ByDataLength = new ContentCntSetL3();

        private int[] _OptSelectArray;
        public int[] OptSelectArray
        {
            get => _OptSelectArray;
            set => this.SetProperty(ref _OptSelectArray, value, CreatePropertyChangedAction());

        }

    }
}
