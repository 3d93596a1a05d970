/*
 * Keeps one curve channel's settings as properties whose setters all store through SetProperty
 * with CreatePropertyChangedAction(), so every edit takes the same change path.
 */
namespace publicType
{
    public class CurveChannelInfo : ObservableObject
    {
        public string name { get => _name; set => this.SetProperty(ref _name, value, CreatePropertyChangedAction()); }
        public bool bigending { get => _bigending; set => this.SetProperty(ref _bigending, value, CreatePropertyChangedAction()); }
        public curvetype datatype { get => _datatype; set => this.SetProperty(ref _datatype, value, CreatePropertyChangedAction()); }
        public string expression { get => _expression; set => this.SetProperty(ref _expression, value, CreatePropertyChangedAction()); }
        /// <summary>
        /// Line settings of this channel's curve; PacketRecvL1 creates it when the curve opens.
        /// </summary>
        public LineProperty Line { get => _Line; set => this.SetProperty(ref _Line, value, CreatePropertyChangedAction()); }
        string _name = "";
        private string _expression = "";
        private bool _bigending = false;
        /// <summary>
        /// A new channel reads as curvetype.UInt8 until its data type is set.
        /// </summary>
        private curvetype _datatype = curvetype.UInt8;
        /// <summary>
        /// Has no initializer, so Line stays null until it is assigned.
        /// </summary>
        private LineProperty _Line;
    }
}
