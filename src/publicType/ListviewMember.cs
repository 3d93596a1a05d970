/*
 * Provides a bindable row model in which each property keeps a private backing field. Each setter
 * passes that field, the new value and an action built by CreatePropertyChangedAction to the base
 * ObservableObject's SetProperty, which decides how the change is stored and announced.
 */
namespace publicType
{
    /// <summary>
    /// One row of the curve list in UserControl_Curve: the curve's name, visibility, style, colour,
    /// axis and latest value, with its LineProperty as Ctx.
    /// </summary>
    public class ListviewMember : ObservableObject
    {
        /// <summary>
        /// Starts as an empty string, so Name is not null unless a caller assigns null.
        /// </summary>
        private string _Name = "";
        public string Name
        {
            get { return _Name; }
            set { this.SetProperty(ref _Name, value, CreatePropertyChangedAction()); }
        }

        private bool _Show;
        public bool Show
        {
            get { return _Show; }
            set { this.SetProperty(ref _Show, value, CreatePropertyChangedAction()); }
        }

        private int _Type;
        public int Type
        {
            get { return _Type; }
            set { this.SetProperty(ref _Type, value, CreatePropertyChangedAction()); }
        }

        private System.Windows.Media.Color _color;
        public System.Windows.Media.Color color
        {
            get { return _color; }
            set { this.SetProperty(ref _color, value, CreatePropertyChangedAction()); }
        }

        private int _AxisIndex;
        public int AxisIndex
        {
            get { return _AxisIndex; }
            set { this.SetProperty(ref _AxisIndex, value, CreatePropertyChangedAction()); }
        }

        /// <summary>
        /// Ctx keeps the row linked to the LineProperty it describes. Replacing it goes through the
        /// same SetProperty path as the display fields.
        /// </summary>
        private LineProperty _Ctx;
        public LineProperty Ctx
        {
            get { return _Ctx; }
            set { this.SetProperty(ref _Ctx, value, CreatePropertyChangedAction()); }
        }

        private double _Value;
        public double Value
        {
            get { return _Value; }
            set { this.SetProperty(ref _Value, value, CreatePropertyChangedAction()); }
        }
    }
}
