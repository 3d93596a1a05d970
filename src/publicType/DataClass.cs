namespace publicType
{
    public class LineProperty : ViewModelBase
    {
        /// <summary>
        /// New lines start with Defualt set to true.
        /// </summary>
        private bool _Defualt = true;
        public bool Defualt
        {
            get { return _Defualt; }
            set { this.MutateVerbose(ref _Defualt, value, RaisePropertyChanged()); }
        }

        private int _Type = 0;
        public int Type
        {
            get { return _Type; }
            set { this.MutateVerbose(ref _Type, value, RaisePropertyChanged()); }
        }

        private System.Windows.Media.Color _Color = DefaultColor();
        public System.Windows.Media.Color Color
        {
            get { return _Color; }
            set { this.MutateVerbose(ref _Color, value, RaisePropertyChanged()); }
        }

        private int _Axis = 0;
        public int Axis
        {
            get { return _Axis; }
            set { this.MutateVerbose(ref _Axis, value, RaisePropertyChanged()); }
        }

        /// <summary>
        /// The _Color initializer calls this, so every new LineProperty starts red.
        /// </summary>
        internal static System.Windows.Media.Color DefaultColor()
        {
            return System.Windows.Media.Colors.Red;
        }
    }

    public class NameAndCurveNameList : ViewModelBase
    {
        private string _Name = "";

        public string Name
        {
            get { return _Name; }
            set { this.MutateVerbose(ref _Name, value, RaisePropertyChanged()); }
        }
        private System.Collections.Generic.List<string> _FieldNameList = new System.Collections.Generic.List<string>();
        /// <summary>
        /// List&lt;T&gt; raises no change events, so adding or removing names in place leaves bound
        /// views unaware; only assigning a list through this setter goes through MutateVerbose.
        /// </summary>
        public System.Collections.Generic.List<string> FieldNameList
        {
            get { return _FieldNameList; }
            set { this.MutateVerbose(ref _FieldNameList, value, RaisePropertyChanged()); }
        }

        private System.Collections.Generic.List<LineProperty> _PropertyList = new System.Collections.Generic.List<LineProperty>();
        /// <summary>
        /// As with FieldNameList, in-place edits to this list are not reported; assign a new list
        /// to reach MutateVerbose.
        /// </summary>
        public System.Collections.Generic.List<LineProperty> PropertyList
        {
            get { return _PropertyList; }
            set { this.MutateVerbose(ref _PropertyList, value, RaisePropertyChanged()); }
        }

    }
}
