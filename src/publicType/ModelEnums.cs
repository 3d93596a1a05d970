using System.ComponentModel;

namespace publicType
{
    /// <summary>
    /// Callers spell the two identifier types three ways; each spelling has the same number.
    /// </summary>
    public enum IDTypeDef
    {
        STANDARD_ID = 0,
        Standard = 0,
        STD = 0,
        EXTENDED_ID = 1,
        Extended = 1,
        EXT = 1,
    }

    /// <summary>
    /// Control built for a send field. HexFieldContentL2 calls the empty choice Null.
    /// </summary>
    public enum CreateControlTypeDef
    {
        None = 0,
        Null = 0,
        Int,
        UInt,
        Float,
        Double,
        BCD,
        Checkbox,
        Radiobox,
        Switch,
        Enum,
    }

    /// <summary>
    /// Send field types; the value is the row of HexFieldContentL2's table. Nummber (0) is the
    /// counter field that SendCanPacket advances, Custom in NeedBigEndian; X1 to X8 are the fixed
    /// byte widths.
    /// </summary>
    public enum HexFieldTypeDef
    {
        Nummber = 0,
        Custom = 0,
        CustomByte1 = 1,
        X1 = 1,
        CustomByte2 = 2,
        X2 = 2,
        CustomByte3 = 3,
        CustomByte4 = 4,
        X4 = 4,
        CustomByte8 = 5,
        X8 = 5,
        CustomArray = 6,
    }

    public static class HexFieldRangeInHexDef
    {
        /// <summary>
        /// The counter field, whose bytes change while sending.
        /// </summary>
        public const HexFieldTypeDef FIELD_UNFIXED = HexFieldTypeDef.Nummber;
    }

    /// <summary>
    /// Receive field types; the value is the row of RecvHexFieldContentL2's table. The editor's
    /// Nummber field is the serial number that DataIn checks (SerialNum) and takes row 0, the
    /// field of free length.
    /// </summary>
    public enum RecvHexFieldTypeDef
    {
        Unknown = 0,
        Nummber = 0,
        SerialNum = 0,
        FrameID = 1,
        FrameDataLength = 2,
        FrameBrs = 3,
        FrameTimeStamp = 4,
        FrameData = 5,
        CustomByte1 = 6,
        CustomByte2 = 7,
        CustomByte3 = 8,
        CustomByte4 = 9,
        CustomByte8 = 10,
        CustomArray = 11,
        CustomArrayAny = 12,
        bit3F = 13,
    }

    public enum RecvDataConvertTypeDef
    {
        None = 0,
        Hex,
        HexString,
        Int,
        UInt,
        Float,
        Double,
        BCD,
        Enum,
        Fifo,
        BitIndicator,
        ByteIndicator,
        CycleValue,
        MinValue,
    }

    /// <summary>
    /// Fifo channel types, in the order of PacketRecvL1's unitcnt_table.
    /// </summary>
    public enum curvetype
    {
        Int8 = 0,
        UInt8,
        Int16,
        UInt16,
        Int24,
        UInt24,
        Int32,
        UInt32,
        Float,
        Double,
    }

    public enum device_id_enum : byte
    {
        DEVICE_COMMON = 0,
        DEVICE_CAN = 1,
    }

    public enum msgid_common_out_enum : byte
    {
        MSG_COMMON_OUT_GET_PNAMES = 0,
        MSG_COMMON_OUT_GET_PARAM = 1,
        MSG_COMMON_OUT_SET_PARAM = 2,
        MSG_COMMON_OUT_REBOOT = 3,
    }

    /// <summary>
    /// Commands 1, 2 and 4 (bus start, bus stop, cycle stop) are sent by number.
    /// </summary>
    public enum msgid_can_out_enum : byte
    {
        MSG_CAN_SEND = 0,
        MSG_CAN_SENDN = 3,
    }

    public enum ModeTypeDef : byte
    {
        Normal = 0,
        Silent,
        LoopBack,
        Silent_LoopBack,
    }

    /// <summary>
    /// Unit of the cycle delay; us is the device's own unit (factor 1).
    /// </summary>
    public enum DelayType : byte
    {
        us = 0,
        ms,
        s,
    }

    /// <summary>
    /// CAN FD protocol error code, three bits.
    /// </summary>
    public enum FDErrTypeDef
    {
        [Description("无错误")] None = 0,
        [Description("填充错误")] StuffErr = 1,
        [Description("格式错误")] FormErr = 2,
        [Description("应答错误")] AckErr = 3,
        [Description("隐性位错误")] Bit1Err = 4,
        [Description("显性位错误")] Bit0Err = 5,
        [Description("CRC错误")] CrcErr = 6,
        [Description("无变化")] NoChange = 7,
    }

    public enum FDErrStatusDef
    {
        [Description("正常")] ErrNormal = 0,
        [Description("错误警告")] ErrWarning,
        [Description("错误被动")] ErrPassive,
        [Description("总线关闭")] BusOff,
    }

    public enum ExpErrType
    {
        Success = 0,
        ErrNull,
        ErrWithOutX,
        ErrHasError,
    }

    public enum ParamReadError
    {
        NoError = 0,
        ParamReadFail,
        FixDescLenErr,
        ParamContentLenErr,
        ParamNameLenErr,
        ParamRangeLenErr,
        ParamEnumLenErr,
        ParamEndLenErr,
    }

    /// <summary>
    /// param_type of a device parameter. ParamEditorView casts it to ParamValueKind, so the
    /// shared names keep the same numbers.
    /// </summary>
    public enum ConfigValueType : byte
    {
        TYPE_UINT = 0,
        TYPE_INT = 1,
        TYPE_FLOAT = 2,
        TYPE_HEX = 3,
        TYPE_STRING = 4,
        TYPE_BOOL = 5,
        TYPE_ENUM = 6,
    }

    public enum ParamValueKind : byte
    {
        TYPE_UINT = 0,
        TYPE_INT = 1,
        TYPE_FLOAT = 2,
        TYPE_HEX = 3,
        TYPE_STRING = 4,
    }

    public enum ControlPannel
    {
        Init = 0,
        Cycle,
    }

    public enum RefreshSet
    {
        Delay = 0,
    }

    /// <summary>
    /// FilterModeTextConverter gives the default value 0 a text of its own.
    /// </summary>
    public enum FilterMode
    {
        Mask = 1,
        DualID = 2,
    }
}

public enum DataType
{
    SByte,
    Byte,
    Int16,
    UInt16,
    Int32,
    UInt32,
    Int64,
    UInt64,
    Float,
    Double,
}
