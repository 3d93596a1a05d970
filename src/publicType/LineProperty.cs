namespace publicType
{
    public class LineProperty : ObservableObject
    {
        /// <summary>
        /// New lines start with Defualt set to true.
        /// </summary>
        private bool _Defualt = true;
        public bool Defualt
        {
            get { return _Defualt; }
            set { this.SetProperty(ref _Defualt, value, CreatePropertyChangedAction()); }
        }

        private int _Type = 0;
        public int Type
        {
            get { return _Type; }
            set { this.SetProperty(ref _Type, value, CreatePropertyChangedAction()); }
        }

        private System.Windows.Media.Color _Color = DefaultColor();
        public System.Windows.Media.Color Color
        {
            get { return _Color; }
            set { this.SetProperty(ref _Color, value, CreatePropertyChangedAction()); }
        }

        private int _Axis = 0;
        public int Axis
        {
            get { return _Axis; }
            set { this.SetProperty(ref _Axis, value, CreatePropertyChangedAction()); }
        }

        /// <summary>
        /// The _Color initializer calls this, so every new LineProperty starts red.
        /// </summary>
        internal static System.Windows.Media.Color DefaultColor()
        {
            return System.Windows.Media.Colors.Red;
        }
    }

    public class NameAndCurveNameList : ObservableObject
    {
        private string _Name = "";

        public string Name
        {
            get { return _Name; }
            set { this.SetProperty(ref _Name, value, CreatePropertyChangedAction()); }
        }
        private System.Collections.Generic.List<string> _FieldNameList = new System.Collections.Generic.List<string>();
        /// <summary>
        /// List&lt;T&gt; raises no change events, so adding or removing names in place leaves bound
        /// views unaware; only assigning a list through this setter goes through SetProperty.
        /// </summary>
        public System.Collections.Generic.List<string> FieldNameList
        {
            get { return _FieldNameList; }
            set { this.SetProperty(ref _FieldNameList, value, CreatePropertyChangedAction()); }
        }

        private System.Collections.Generic.List<LineProperty> _PropertyList = new System.Collections.Generic.List<LineProperty>();
        /// <summary>
        /// As with FieldNameList, in-place edits to this list are not reported; assign a new list
        /// to reach SetProperty.
        /// </summary>
        public System.Collections.Generic.List<LineProperty> PropertyList
        {
            get { return _PropertyList; }
            set { this.SetProperty(ref _PropertyList, value, CreatePropertyChangedAction()); }
        }

    }
}
