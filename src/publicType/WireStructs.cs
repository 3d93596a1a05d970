using System.Runtime.InteropServices;

namespace publicType
{
    /// <summary>
    /// Header of every USB packet, 6 bytes: 74, device, direction (0 out, 1 in), message id,
    /// payload length low byte first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct msg_struct
    {
        public byte fix_code;
        public byte device_id;
        public byte trasc_dir;
        public byte msg_id;
        public ushort payload_len;
    }

    /// <summary>
    /// MSG_CAN_SEND: one frame.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct msg_outsend_struct
    {
        public uint id;
        public byte id_type;
        public byte can_type;
        public byte remote;
        public byte len;
        public byte brs;
        public fixed byte data[64];
    }

    /// <summary>
    /// MSG_CAN_SENDN: cyclic sending of one frame. delay is in microseconds, cnts 0 repeats
    /// without end.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct msg_outsendn_struct
    {
        public uint delay;
        public byte datasin;
        public byte datainc;
        public uint cnts;
        public byte idinc;
        public byte id_type;
        public uint id;
        public byte can_type;
        public byte remote;
        public byte len;
        public byte brs;
        public fixed byte data[64];
    }

    /// <summary>
    /// Bus start: the ModeTypeDef value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct msg_outstart_struct
    {
        public byte loopback_mode;
    }

    /// <summary>
    /// Reply to a CAN command: its status byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct msg_inresult_ack_struct
    {
        public byte result;
    }

    /// <summary>
    /// Header of a received frame (after the 0xAA type byte); len is the DLC code, the data
    /// bytes follow.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct msg_inrecv_struct
    {
        [MarshalAs(UnmanagedType.U1)] public bool can_type;
        [MarshalAs(UnmanagedType.U1)] public bool remote;
        [MarshalAs(UnmanagedType.U1)] public bool brs;
        [MarshalAs(UnmanagedType.U1)] public bool id_type;
        public uint id;
        public ushort timestamp;
        public byte len;
    }

    /// <summary>
    /// Fixed descriptor of a device parameter; content, name, range and enum blocks follow it.
    /// A nonzero address means that block is present.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct param_desc_struct
    {
        public byte param_type;
        public byte param_isreadonly;
        public ushort param_contentsize;
        public ushort param_contentunitsize;
        public ushort param_namesize;
        public uint param_rangeaddr;
        public uint param_enumaddr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct param_range_struct
    {
        public uint range_min;
        public uint range_max;
    }

    /// <summary>
    /// enum_size is the byte count of the entries that follow (4-byte value, zero-terminated
    /// text each).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct param_enum_struct
    {
        public ushort enum_cnt;
        public ushort enum_size;
    }
}
