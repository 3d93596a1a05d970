/*
 * Describes one field of a hex frame: its type, byte data, length limit, editor and byte order.
 * Setting HexType copies a row of this instance's PropertyInitTable into the field's name, weight,
 * flags, length limit, count mode and editor, so HexType must be set before any saved CntLimit,
 * CreateControl or HexData, or those are reset. CntLimit and HexData together keep HexData exactly
 * CntLimit bytes long while the limit is non-zero. NeedBigEndian recomputes HasBigEndian after
 * type, length or editor changes.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace publicType
{
    [JsonObject(MemberSerialization.OptOut)]
    public class HexFieldContentL2 : ObservableObject
    {
        /// <summary>
        /// One row of the field table, applied when HexType is set; the row is chosen by position,
        /// not by its HexFieldType value.
        /// </summary>
        public struct PropertyInit
        {
            public HexFieldTypeDef HexFieldType;
            public int WeightInit;
            public string NameInit;
            public int LimitInit;
            public ContentCntSetL3 CntSetInit;
            public ContentCreateCtrlL3 CreateControlInit;
            public Boolean ReadOnlyInit;
            public Boolean OnlyOneInit;
            public PropertyInit(HexFieldTypeDef _HexFieldType, int _WeightInit, string _NameInit, int _LimitInit, ContentCntSetL3 _CntSetInit, ContentCreateCtrlL3 _CreateControlInit, Boolean _ReadOnlyInit, Boolean _OnlyOneInit)
            {
                HexFieldType = _HexFieldType;
                WeightInit = _WeightInit;
                NameInit = _NameInit;
                LimitInit = _LimitInit;
                CntSetInit = _CntSetInit;
                CreateControlInit = _CreateControlInit;
                ReadOnlyInit = _ReadOnlyInit;
                OnlyOneInit = _OnlyOneInit;
            }
        }

        private PropertyInit[] PropertyInitTable;

        /// <summary>
        /// Each instance builds its own table, so every field gets its own control objects. A
        /// LengthLimit of 0 means the byte length is not fixed.
        /// </summary>
        public HexFieldContentL2()
        {
            // Starting with an empty array lets CntLimit's setter read HexData.Length before any
            // data is assigned.
            _HexData = new byte[0];
            // The CreateControl objects here live as long as this instance, so switching HexType
            // away and back returns the same control with its earlier SelectItem and settings.
            // Rows with a null CreateControl leave the field with no editor.
            PropertyInitTable = new PropertyInit[]{
                // HexField,                    Weight, Name,     LengthLimit, ContentCntSetL3,           CreateControl,                                                                                                                                                                                          ReadOnly, OnlyOne
                new PropertyInit(HexFieldTypeDef.Nummber,     10, "计数",    1, ContentCntSetL3.Specified, null,                                                                                                                                                                                                   false, false),
                new PropertyInit(HexFieldTypeDef.CustomByte1, 10, "1字节",   1, ContentCntSetL3.DataByte,  new ContentCreateCtrlL3{OptSelectArray = new CreateControlTypeDef[]{CreateControlTypeDef.None, CreateControlTypeDef.Int, CreateControlTypeDef.UInt, CreateControlTypeDef.BCD, CreateControlTypeDef.Checkbox, CreateControlTypeDef.Radiobox, CreateControlTypeDef.Switch, CreateControlTypeDef.Enum}}, false, false),
                new PropertyInit(HexFieldTypeDef.CustomByte2, 10, "2字节",   2, ContentCntSetL3.DataByte,  new ContentCreateCtrlL3{OptSelectArray = new CreateControlTypeDef[]{CreateControlTypeDef.None, CreateControlTypeDef.Int, CreateControlTypeDef.UInt, CreateControlTypeDef.BCD, CreateControlTypeDef.Enum}},                                                       false, false),
                new PropertyInit(HexFieldTypeDef.CustomByte3, 10, "3字节",   3, ContentCntSetL3.DataByte,  null,                                                                                                                                                                                                   false, false),
                new PropertyInit(HexFieldTypeDef.CustomByte4, 10, "4字节",   4, ContentCntSetL3.DataByte,  new ContentCreateCtrlL3{OptSelectArray = new CreateControlTypeDef[]{CreateControlTypeDef.None, CreateControlTypeDef.Int, CreateControlTypeDef.UInt, CreateControlTypeDef.Float, CreateControlTypeDef.BCD, CreateControlTypeDef.Enum}},                         false, false),
                new PropertyInit(HexFieldTypeDef.CustomByte8, 10, "8字节",   8, ContentCntSetL3.DataByte,  new ContentCreateCtrlL3{OptSelectArray = new CreateControlTypeDef[]{CreateControlTypeDef.None, CreateControlTypeDef.Int, CreateControlTypeDef.UInt, CreateControlTypeDef.Double, CreateControlTypeDef.BCD, CreateControlTypeDef.Enum}},                        false, false),
                new PropertyInit(HexFieldTypeDef.CustomArray, 10, "数组",    0, ContentCntSetL3.Specified, null,                                                                                                                                                                                                   false, false),
            };
        }

        private HexFieldTypeDef _HexType;
        public HexFieldTypeDef HexType
        {
            get
            {
                return _HexType;
            }
            set
            {
                // The values below are written straight to backing fields, so FieldWeight,
                // FieldName, isReadOnly, IsOnlyOne and CntSet change without a property-change
                // notification.
                this.SetProperty(ref _HexType, value, CreatePropertyChangedAction());
                // The row is indexed by the enum's integer value, so a value outside 0 to 6 throws
                // IndexOutOfRangeException.
                _FieldWeight = PropertyInitTable[(int)HexType].WeightInit;
                _FieldName = PropertyInitTable[(int)HexType].NameInit;
                _isReadOnly = PropertyInitTable[(int)HexType].ReadOnlyInit;
                _IsOnlyOne = PropertyInitTable[(int)HexType].OnlyOneInit;
                // Goes through the setter, so HexData is cut or zero-padded here and NeedBigEndian
                // runs, though still against the previous CreateControl.
                CntLimit = PropertyInitTable[(int)HexType].LimitInit;
                _CntSet = PropertyInitTable[(int)HexType].CntSetInit;
                // The previous type's control stops reporting to this field.
                if (_CreateControl != null)
                    _CreateControl.CtrlChangedEvent -= CreateControlChanged;
                CreateControl = PropertyInitTable[(int)HexType].CreateControlInit;
                if (_CreateControl != null)
                    _CreateControl.CtrlChangedEvent += CreateControlChanged;
                // Needed again because the call inside CntLimit ran before CreateControl was
                // replaced; this one sees the new editor.
                NeedBigEndian();
            }
        }

        /// <summary>
        /// When the chosen control type changes, byte order is rechecked and the same
        /// CreateControl instance is passed to SetAndRaise.
        /// </summary>
        private void CreateControlChanged()
        {
            // Runs before the notification below, so HasBigEndian is already current when the
            // CreateControl change is announced.
            NeedBigEndian();
            this.SetAndRaise(ref _CreateControl, _CreateControl, CreatePropertyChangedAction(), nameof(CreateControl));
        }

        private String _FieldName;
        
        [JsonIgnore]
        public string FieldName => _FieldName;

        private int _ID;
        /// <summary>
        /// Plain value: setting it raises no notification and it is not written to JSON.
        /// </summary>
        [JsonIgnore]
        public int ID
        {
            get => _ID;
            set
            {
                _ID = value; 
            }
        }

        private Boolean _IsOnlyOne;
        [JsonIgnore]
        public Boolean IsOnlyOne => _IsOnlyOne;


        private int _FieldWeight;
        [JsonIgnore]
        public int FieldWeight => _FieldWeight;

        private Boolean _isReadOnly;
        [JsonIgnore]
        public Boolean isReadOnly => _isReadOnly;

        private ContentCntSetL3 _CntSet;
        [JsonIgnore]
        public ContentCntSetL3 CntSet => _CntSet;

        private int _CntLimit;
        /// <summary>
        /// Example: HexData {12 34 56} with CntLimit set to 2 becomes {12 34}; HexData {12} with
        /// CntLimit 4 becomes {12 00 00 00}, padding always added at the end.
        /// </summary>
        public int CntLimit
        {
            get => _CntLimit;
            set
            {
                this.SetProperty(ref _CntLimit, value, CreatePropertyChangedAction());
                // 0 means no limit, so HexData keeps whatever length it has; byte order is still
                // rechecked.
                if (value == 0) { NeedBigEndian(); return; }
                //強制數據長度
                if (HexData.Length > value)
                    HexData = HexData.Take(value).ToArray();
                else if (HexData.Length < value)
                {
                    byte[] temp = new byte[value - HexData.Length];
                    HexData = HexData.Concat(temp).ToArray();
                }

                NeedBigEndian();
            }
        }

        private ContentCreateCtrlL3 _CreateControl;
        /// <summary>
        /// Assigning here does not subscribe CtrlChangedEvent; only the HexType setter connects a
        /// control to CreateControlChanged.
        /// </summary>
        public ContentCreateCtrlL3 CreateControl
        {
            get => _CreateControl;
            set => this.SetProperty(ref _CreateControl, value, CreatePropertyChangedAction());
        }

        private Boolean _HasBigEndian;

        [JsonIgnore]
        public Boolean HasBigEndian
        {
            get => _HasBigEndian;
            set
            {
                // Clearing HasBigEndian always clears IsBigEndian too; setting IsBigEndian
                // directly is not checked against HasBigEndian.
                this.SetProperty(ref _HasBigEndian, value, CreatePropertyChangedAction());
                if (_HasBigEndian == false) IsBigEndian = false;
            }
        }

        private Boolean _IsBigEndian;
        /// <summary>
        /// Saved to JSON while HasBigEndian is not, since NeedBigEndian recomputes HasBigEndian.
        /// </summary>
        public Boolean IsBigEndian
        {
            get => _IsBigEndian;
            set => this.SetProperty(ref _IsBigEndian, value, CreatePropertyChangedAction());
        }

        private byte[] _HexData;
        public byte[] HexData
        {
            get => _HexData;
            set
            {
                // With a non-zero limit every array is fitted to CntLimit bytes by truncating or
                // zero-padding at the end, and a null value throws on value.Length; with a limit
                // of 0 the value is stored as given.
                if (CntLimit != 0)
                {
                    //強制數據長度
                    if (value.Length > CntLimit)
                        value = value.Take(CntLimit).ToArray();
                    else if (value.Length < CntLimit)
                    {
                        byte[] temp = new byte[CntLimit - value.Length];
                        value = value.Concat(temp).ToArray();
                    }
                }
                this.SetProperty(ref _HexData, value, CreatePropertyChangedAction());
            }
        }

        private void NeedBigEndian()
        {
            // Custom gets a byte order choice only when longer than one byte; X1 to X8 get one
            // only when an editor exists and its SelectItem is not Null; every other type gets
            // false.
            switch (HexType)
            {
                case HexFieldTypeDef.Custom:
                    HasBigEndian = CntLimit > 1;
                    break;

                case HexFieldTypeDef.X1:
                case HexFieldTypeDef.X2:
                case HexFieldTypeDef.X4:
                case HexFieldTypeDef.X8:
                    if (CreateControl != null)
                    {
                        if (CreateControl.SelectItem != CreateControlTypeDef.Null)
                            HasBigEndian = true;
                        else
                            HasBigEndian = false;
                    }
                    else
                        HasBigEndian = false;

                    break;

                default:
                    HasBigEndian = false;
                    break;
            }
        }
    }
}
