/*
 * Models one transmit frame as a change-notifying object that keeps its fields consistent. Remote
 * is refused while FD is set, BRS is refused unless FD is set, and ID is masked to the width
 * chosen by IDType. Each assignment to HexByteData is cut or zero-padded to DataLen. The payload
 * is rebuilt by concatenating every cell's HexData in hexFieldContent whenever cells are added,
 * removed or moved, or any cell property changes. Cell changes involving a CreateControl selection
 * raise ControlCreateEvent, and Shine switches itself off about 100 ms after being set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using publicType;

namespace publicType
{
    /// <summary>
    /// With OptOut, every public property and public field is serialized unless marked JsonIgnore,
    /// so the hexFieldContent cells are written too.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class PacketSendL1 : ObservableObject
    {
        private int _Number;
        private bool _Checked = true;
        private int _Delay = 0;
        private string _PacketName = "Message";
        private bool _FD;
        private bool _Remote = false;
        private bool _BRS;
        private IDTypeDef _IDType;
        private uint _ID = 0;
        /// <summary>
        /// Starts empty while DataLen starts at 8; it only takes DataLen's size once HexByteData or
        /// DataLen is assigned.
        /// </summary>
        private byte[] _HexByteData = new byte[0];
        private byte _DataLen = 8;
        /// <summary>
        /// Candidate lengths offered for classic frames; the FD setter swaps in Lengths.AllLengths
        /// and swaps back on leaving FD.
        /// </summary>
        private ObservableCollection<LenListTypeDef> _LenList = Lengths.DefaultLengths;
        private bool _IsWinShow;
        private bool _Enable;
        private bool _Trigger;
        private bool _Shine;
        [JsonIgnore] public bool IsWinShow { get => _IsWinShow; set => this.SetProperty(ref _IsWinShow, value, CreatePropertyChangedAction()); }
        public bool Enable
        {
            set
            {
                // The flag is stored before the cells are cleared, so HexListChanged already sees
                // Enable as false and skips renumbering and rebuilding the payload for that clear.
                this.SetProperty(ref _Enable, value, CreatePropertyChangedAction());
                if (!value) hexFieldContent.Clear();
            }
            get => _Enable;
        }

        public int Number { get => _Number; set => this.SetProperty(ref _Number, value, CreatePropertyChangedAction()); }
        public bool Checked { get => _Checked; set => this.SetProperty(ref _Checked, value, CreatePropertyChangedAction()); }
        public int Delay { get => _Delay; set => this.SetProperty(ref _Delay, value, CreatePropertyChangedAction()); }
        public string PacketName { get => _PacketName; set => this.SetProperty(ref _PacketName, value, CreatePropertyChangedAction()); }
        public bool Trigger { get => _Trigger; set => this.SetProperty(ref _Trigger, value, CreatePropertyChangedAction()); }
        public bool FD
        {
            set
            {
                this.SetProperty(ref _FD, value, CreatePropertyChangedAction());
                if (value)
                {
                    // Turning FD on widens the length list and drops Remote, because the Remote
                    // setter refuses remote frames while FD is set.
                    LenList = Lengths.AllLengths;
                    if (Remote) Remote = false;
                    // DataLen keeps its value, but the change notification is raised again because
                    // LenList was just replaced.
                    NotifyPropertyExtensions.SetAndRaise(this, ref _DataLen, DataLen, CreatePropertyChangedAction(), nameof(DataLen));
                }
                else
                {
                    LenList = Lengths.DefaultLengths;
                    // Leaving FD also drops BRS, since the BRS setter only accepts true while FD
                    // is set.
                    if (BRS) BRS = false;
                    // A length above 8 is clamped through the DataLen setter, which also trims
                    // HexByteData; otherwise only the DataLen notification is repeated.
                    if (DataLen > 8) DataLen = 8;
                    else NotifyPropertyExtensions.SetAndRaise(this, ref _DataLen, DataLen, CreatePropertyChangedAction(), nameof(DataLen));
                }
            }
            get => _FD;
        }
        public bool Remote
        {
            set
            {
                if (value)
                {
                    // A request for a remote frame while FD is set is silently stored as false.
                    if (FD) value = false;
                }
                this.SetProperty(ref _Remote, value, CreatePropertyChangedAction());
                // A remote frame goes through the DataLen setter with 0, so DataLen's own checks
                // decide the final length and HexByteData is resized to match.
                if (value) DataLen = 0;
            }
            get => _Remote;
        }
        public bool BRS
        {
            set
            {
                if (value)
                {
                    if (!FD) value = false;
                }
                this.SetProperty(ref _BRS, value, CreatePropertyChangedAction());
            }
            get => _BRS;
        }
        public IDTypeDef IDType
        {
            set
            {
                // The type is stored before masking so that the ID setter reached through the
                // assignment below masks with the new width; e.g. switching to standard with ID
                // 0x123456 leaves 0x456.
                this.SetProperty(ref _IDType, value, CreatePropertyChangedAction());
                if (value == IDTypeDef.EXTENDED_ID)
                {
                    ID &= 0x1FFFFFFFu;
                }
                else
                {
                    ID &= 0x7FFu;
                }
            }
            get => _IDType;
        }
        public uint ID
        {
            set
            {
                // Extended IDs keep 29 bits and standard IDs keep 11; higher bits are dropped
                // without any error.
                if (IDType == IDTypeDef.EXTENDED_ID)
                {
                    value &= 0x1FFFFFFFu;
                }
                else
                {
                    value &= 0x7FFu;
                }
                this.SetProperty(ref _ID, value, CreatePropertyChangedAction());
            }
            get => _ID;
        }
        // Read last from JSON, after FD and DataLen, so an FD frame keeps all its bytes.
        [JsonProperty(Order = 1)]
        public byte[] HexByteData
        {
            set
            {
                // For example, with DataLen 8, a 12-byte array keeps its first 8 bytes and a
                // 3-byte array gets 5 zero bytes appended.
                if (DataLen < value.Length)
                {
                    value = value.Take(DataLen).ToArray();
                }
                else if (DataLen > value.Length)
                {
                    byte[] padding = new byte[DataLen - value.Length];
                    value = value.Concat(padding).ToArray();
                }
                this.SetProperty(ref _HexByteData, value, CreatePropertyChangedAction());
            }
            get => _HexByteData;
        }
        public byte DataLen
        {
            set
            {
                // Without FD anything above 8 becomes 8. Any other value not found in
                // Lengths.DefaultLengths also falls back to 8.
                if (value > 8 && !FD) value = 8;
                else if (!Lengths.DefaultLengths.Any(v => v.Len == value)) value = 8;
                this.SetProperty(ref _DataLen, value, CreatePropertyChangedAction());
                // Resizing goes through the HexByteData setter, which pads or truncates again to
                // the new DataLen.
                if (HexByteData.Length > value)
                {
                    HexByteData = HexByteData.Take(value).ToArray();
                }
                else if (HexByteData.Length < value)
                {
                    byte[] padding = new byte[value - HexByteData.Length];
                    HexByteData = HexByteData.Concat(padding).ToArray();
                }
            }
            get => _DataLen;
        }
        /// <summary>
        /// 单元格集合
        /// </summary>
        public NotifyingCollection<HexFieldContentL2> hexFieldContent = new NotifyingCollection<HexFieldContentL2>();

        private object locker_hexcalc = new object();


        [JsonIgnore]
        public ObservableCollection<LenListTypeDef> LenList
        { get => _LenList; set => this.SetProperty(ref _LenList, value, CreatePropertyChangedAction()); }
        //单元格属性变化监视
        private void ListItemPropertyChanged(object listsender, object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The rebuild runs inside ActionRunner under locker_hexcalc, so concurrent cell
            // changes build the payload one at a time.
            new ActionRunner(delegate (int state)
            {
                lock (locker_hexcalc)
                {
                    byte[] cdData = new byte[0];
                    // The cells' HexData are joined in collection order, and the result is then
                    // fitted to DataLen by the HexByteData setter.
                    foreach (var item in hexFieldContent)
                    {
                        cdData = cdData.Concat(item.HexData).ToArray();
                    }
                    HexByteData = cdData;
                }
            }).Run();
            // Any cell property change rebuilds the payload, but only a CreateControl change raises
            // ControlCreateEvent.
            if (e.PropertyName == "CreateControl")
            {
                this.ControlCreateEvent?.Invoke();
            }
        }

        //单元格集合变化
        private void HexListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (Enable)
            {
                foreach (var item in hexFieldContent)
                {
                    // On Reset no cell is renumbered, but the payload below is still rebuilt.
                    if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) break;
                    // Each cell's ID becomes its current index, so after an insert, delete or move
                    // the IDs again run 0, 1, 2 in order.
                    item.ID = hexFieldContent.IndexOf(item);
                }
                //如果有增删和排序,更新所有数据
                {
                    byte[] cdData = new byte[0];
                    foreach (var item in hexFieldContent)
                    {
                        cdData = cdData.Concat(item.HexData).ToArray();
                    }
                    HexByteData = cdData;
                }
            }
            // This part runs whether or not Enable is set.
            bool controlChanged = false;
            if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove || args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move || args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // Removed, moved or reset cells raise the event only if at least one of the old
                // items carried a CreateControl selection other than None.
                if (args.OldItems != null)
                {
                    foreach (var item in args.OldItems)
                    {
                        var field = item as HexFieldContentL2;
                        if (field.CreateControl != null)
                            if (field.CreateControl.SelectItem != CreateControlTypeDef.None)
                            {
                                controlChanged = true;
                                break;
                            }
                    }
                }
                else
                {
                    // Without OldItems, as is usual for a Reset, the event is raised
                    // unconditionally.
                    controlChanged = true;
                }
            }
            else if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add && args.NewItems != null)
            {
                // A Replace action matches neither branch, so it never raises the event here.
                foreach (var item in args.NewItems)
                {
                    var field = item as HexFieldContentL2;
                    if (field.CreateControl != null)
                        if (field.CreateControl.SelectItem != CreateControlTypeDef.None)
                            controlChanged = true;
                }
            }
            if (controlChanged)
            {
                if (this.ControlCreateEvent != null)
                    this.ControlCreateEvent();
            }
        }


        public delegate void ControlCreate();

        public event ControlCreate ControlCreateEvent;
        [JsonIgnore]
        public bool Shine
        {
            set
            {
                this.SetProperty(ref _Shine, value, CreatePropertyChangedAction());
                // Change(100, 0) arms a single firing after 100 ms; a period of 0 means it does
                // not repeat.
                if (value) timerIntTwink.Change(100, 0);
            }
            get => _Shine;
        }

        /// <summary>闪烁定时器</summary>
        private System.Threading.Timer timerIntTwink;
        public PacketSendL1()
        {
            // The timer is created and at once disarmed, so it stays idle until Shine is set to
            // true.
            timerIntTwink = new System.Threading.Timer(new TimerCallback(timerIntTwinkCallback), null, 0, 100);
            timerIntTwink.Change(Timeout.Infinite, 0);
            // Both handlers stay subscribed for the object's lifetime; cell edits and collection
            // changes keep HexByteData in step with the cells.
            hexFieldContent.CollectionChanged += this.HexListChanged;
            hexFieldContent.ItemPropertyChanged += new NotifyingCollection<HexFieldContentL2>.ItemPropertyChangedHandler(ListItemPropertyChanged);
        }
        private void timerIntTwinkCallback(object state)
        {
            // Clears Shine through the property so bindings are notified, then disarms the timer
            // until the next time Shine is set.
            Shine = false;
            timerIntTwink.Change(Timeout.Infinite, 0);
        }
    }
}
