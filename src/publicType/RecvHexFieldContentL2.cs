/*
 * Models one received frame and the fields a user lays over its bytes, all as observable objects
 * whose setters notify bindings through SetProperty. PacketRecvReal holds the per-frame flags, ID,
 * timestamp and payload. RecvHexFieldContentL2 describes one field: choosing its HexType copies
 * length limit, name, weight, read-only and single-use flags and a default
 * RecvContentDataConvertL3 from a per-instance table, then subscribes to that converter so a
 * change of conversion re-evaluates whether byte order can be chosen. Writes to HexData and Number
 * are batched through a one-shot timer that raises their change notifications later from a
 * thread-pool thread. RecvContentDataConvertL3 holds the chosen conversion and, on each
 * assignment, rebuilds or drops its enum and FIFO lists and clears Indicate as the new choice
 * requires.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using publicType;
namespace publicType{
	/// <summary>
	/// Plain observable record; each setter stores through SetProperty so bound views are told of
	/// the change.
	/// </summary>
	public class PacketRecvReal : ObservableObject
	{
		private bool _FD;
		public bool FD
		{
			get { return _FD; }
			set { this.SetProperty(ref _FD, value, CreatePropertyChangedAction()); }
		}

		private ushort _TimeStamp;
		public ushort TimeStamp
		{
			get { return _TimeStamp; }
			set { this.SetProperty(ref _TimeStamp, value, CreatePropertyChangedAction()); }
		}

		private bool _Remote;
		public bool Remote
		{
			get { return _Remote; }
			set { this.SetProperty(ref _Remote, value, CreatePropertyChangedAction()); }
		}

		private bool _BRS;
		public bool BRS
		{
			get { return _BRS; }
			set { this.SetProperty(ref _BRS, value, CreatePropertyChangedAction()); }
		}

		private IDTypeDef _IDType;
		public IDTypeDef IDType
		{
			get { return _IDType; }
			set { this.SetProperty(ref _IDType, value, CreatePropertyChangedAction()); }
		}

		private uint _ID;
		public uint ID
		{
			get { return _ID; }
			set { this.SetProperty(ref _ID, value, CreatePropertyChangedAction()); }
		}

		public byte[] HexByteData
		{
			get { return _HexByteData; }
			set { this.SetProperty(ref _HexByteData, value, CreatePropertyChangedAction()); }
		}
		/// <summary>
		/// Starts as an empty array, so readers never see null before the first assignment; DataLen
		/// likewise starts at 8.
		/// </summary>
		private byte[] _HexByteData = new byte[0];

		public byte DataLen
		{
			get { return _DataLen; }
			set { this.SetProperty(ref _DataLen, value, CreatePropertyChangedAction()); }
		}
		private byte _DataLen = 8;
	}

	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
	public class RecvHexFieldContentL2 : ObservableObject
	{
		/// <summary>
		/// Reloads every table-driven setting for the new type, even when the type did not change.
		/// Rows are found by casting HexType to int, so table order must match enum order; the
		/// HexFieldType column is never consulted. The handler is detached from the old converter
		/// before DataConvert is replaced, so a converter the field no longer uses cannot call back
		/// into it. Because CntLimit and DataConvert are reset here, code or JSON that sets them
		/// must do so after HexType.
		/// </summary>
		public RecvHexFieldTypeDef HexType
		{
			get { return _HexType; }
			set
			{
				this.SetProperty(ref _HexType, value, CreatePropertyChangedAction());
				_CntSet = PropertyInitTable[(int)HexType].CntSetInit;
				if (_DataConvert != null) _DataConvert.CtrlChangedEvent -= NeedBigEndian;
				// The CntLimit setter runs NeedBigEndian while DataConvert is still the old
				// converter; the call at the end repeats it with the new one.
				CntLimit = PropertyInitTable[(int)HexType].LimitInit;
				// The row's converter object itself is assigned, not a copy, so edits made through
				// DataConvert stay in that row and come back if this type is selected again on the
				// same instance.
				DataConvert = PropertyInitTable[(int)HexType].DataConvertInit;
				_FieldWeight = PropertyInitTable[(int)HexType].WeightInit;
				_FieldName = PropertyInitTable[(int)HexType].NameInit;
				_isReadOnly = PropertyInitTable[(int)HexType].ReadOnlyInit;
				_IsOnlyOne = PropertyInitTable[(int)HexType].OnlyOneInit;
				if (_DataConvert != null)
				{
					_DataConvert.CtrlChangedEvent += NeedBigEndian;
				}
				NeedBigEndian();
			}
		}
		/// <summary>
		/// One table row: the defaults HexType copies into the field.
		/// </summary>
		public struct PropertyInit
		{
			public RecvHexFieldTypeDef HexFieldType;
			public int WeightInit;
			public string NameInit;
			public int LimitInit;
			public ContentCntSetL3 CntSetInit;
			public RecvContentDataConvertL3 DataConvertInit;
			public bool ReadOnlyInit;
			public bool OnlyOneInit;
			public PropertyInit(RecvHexFieldTypeDef _HexFieldType,
								int _WeightInit,
								string _NameInit,
								int _LimitInit,
								ContentCntSetL3 _CntSetInit,
								RecvContentDataConvertL3 _DataConvertInit,
								bool _ReadOnlyInit,
								bool _OnlyOneInit)
			{
				this.HexFieldType = _HexFieldType;
				this.WeightInit = _WeightInit;
				this.NameInit = _NameInit;
				this.LimitInit = _LimitInit;
				this.CntSetInit = _CntSetInit;
				this.DataConvertInit = _DataConvertInit;
				this.ReadOnlyInit = _ReadOnlyInit;
				this.OnlyOneInit = _OnlyOneInit;
			}
		}
		/// <summary>
		/// One row per RecvHexFieldTypeDef, in enum order. Object initializers assign members in
		/// written order, so in the FrameTimeStamp row Indicate is set after SelectItem has cleared
		/// it and keeps "250ns".
		/// </summary>
		private PropertyInit[] PropertyInitTable = new PropertyInit[]{
					// HexField,										   Weight, Name,              LengthLimit, ContentCntSetL3,            DataConvert,																	    ReadOnly, OnlyOne
					new PropertyInit(RecvHexFieldTypeDef.Unknown,			10,    "未知",			0,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3{Name="原始数据", SelectItem = RecvDataConvertTypeDef.HexString, FifoList=null, VNEnum=null, OptSelectArray=null},												false,	true),
					new PropertyInit(RecvHexFieldTypeDef.FrameID,			10,    "H.ID",			4,			ContentCntSetL3.DataByte,	  new RecvContentDataConvertL3(),																					true,	false),
					new PropertyInit(RecvHexFieldTypeDef.FrameDataLength,	10,    "H.数据长",		1,			ContentCntSetL3.Specified,	  new RecvContentDataConvertL3{Name="数据长度",SelectItem=RecvDataConvertTypeDef.CycleValue},					true,	true),
					new PropertyInit(RecvHexFieldTypeDef.FrameBrs,			10,    "H.BRS",			1,			ContentCntSetL3.Specified,	  new RecvContentDataConvertL3(),                                                                                   true,	true),
					new PropertyInit(RecvHexFieldTypeDef.FrameTimeStamp,	10,    "H.时间戳",		2,			ContentCntSetL3.ByDataLength, new RecvContentDataConvertL3{Name="时间戳(*250)ns",SelectItem=RecvDataConvertTypeDef.MinValue,Expression="value*250.0", Indicate="250ns"},  true,  true),
					new PropertyInit(RecvHexFieldTypeDef.FrameData,			10,    "H.数据",			64,			ContentCntSetL3.ByDataLength, new RecvContentDataConvertL3{Name="数据", SelectItem = RecvDataConvertTypeDef.HexString, OptSelectArray=null},									true,	true),
					new PropertyInit(RecvHexFieldTypeDef.CustomByte1,		10,    "1字节",			1,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3(),																					false,	false),
					new PropertyInit(RecvHexFieldTypeDef.CustomByte2,		10,    "2字节",			2,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3(),																					false,	false),
					new PropertyInit(RecvHexFieldTypeDef.CustomByte3,		10,    "3字节",			3,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3(),																					false,	false),
					new PropertyInit(RecvHexFieldTypeDef.CustomByte4,		10,    "4字节",			4,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3(),																					false,	false),
					new PropertyInit(RecvHexFieldTypeDef.CustomByte8,		10,    "8字节",			8,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3(),																					false,	false),
					new PropertyInit(RecvHexFieldTypeDef.CustomArray,		10,    "数组",			0,			ContentCntSetL3.Specified,    new RecvContentDataConvertL3{Name="数组", SelectItem = RecvDataConvertTypeDef.HexString},						false,	false),
					new PropertyInit(RecvHexFieldTypeDef.CustomArrayAny,	10,    "不定长数组",		0,			ContentCntSetL3.ByDataLength, new RecvContentDataConvertL3{Name="数组", SelectItem = RecvDataConvertTypeDef.HexString},						false,	true),
					new PropertyInit(RecvHexFieldTypeDef.bit3F,			10,    "位",				1,			ContentCntSetL3.DataByte,     new RecvContentDataConvertL3{Name="位", SelectItem = RecvDataConvertTypeDef.BitIndicator},					false,	false),
					};			
		private RecvHexFieldTypeDef _HexType;
		private string _FieldName;
		/// <summary>
		/// A plain holder: not raised through SetProperty and left out of JSON.
		/// </summary>
		private int _ID;
		private bool _IsOnlyOne;
		private int _FieldWeight;
		private bool _isReadOnly;
		private ContentCntSetL3 _CntSet;
		private int _CntLimit;
		private RecvContentDataConvertL3 _DataConvert;
		private bool _IsBigEndian;
		private bool _PanelShow;
		/// <summary>
		/// True from the first HexData or Number write until the timer callback runs; writes in
		/// between only store their value.
		/// </summary>
		private bool _isUpdatePending;
		private System.Threading.Timer timerRefresh;
		public RecvHexFieldContentL2()
		{
			_HexData = new byte[0];
			// Created stopped; HexData and Number arm it for one tick.
			timerRefresh = new System.Threading.Timer(timerRefreshCallback, null, Timeout.Infinite, 0);
		}
		[Newtonsoft.Json.JsonIgnore]
		public string FieldName
		{
			get { return _FieldName; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public bool IsOnlyOne
		{
			get { return _IsOnlyOne; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public int FieldWeight
		{
			get { return _FieldWeight; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public bool isReadOnly
		{
			get { return _isReadOnly; }
		}
		[Newtonsoft.Json.JsonIgnore]
		public ContentCntSetL3 CntSet
		{
			get { return _CntSet; }
		}
		/// <summary>
		/// Zero means no fixed length: HexData keeps its size and later writes keep theirs.
		/// Otherwise HexData is cut or zero-padded to exactly this many bytes, e.g. limit 4 turns
		/// {1,2,3,4,5,6} into {1,2,3,4} and {1,2} into {1,2,0,0}. Bytes cut by lowering the limit
		/// are gone for good, and the write also arms the refresh timer.
		/// </summary>
		public int CntLimit
		{
			get { return _CntLimit; }
			set
			{
				this.SetProperty(ref _CntLimit, value, CreatePropertyChangedAction());
				if (value != 0)
				{
					if (HexData.Length > value)
					{
						HexData = HexData.Take(value).ToArray<byte>(); //超过就保留前面的数据
					}
					else if (HexData.Length < value)
					{
						byte[] padding = new byte[value - HexData.Length];
						HexData = HexData.Concat(padding).ToArray<byte>();//不够就补0
					}
				}
				// Rechecked because an Unknown field offers byte order only when its limit exceeds
				// 1.
				NeedBigEndian();
			}
		}
		public RecvContentDataConvertL3 DataConvert
		{
			get { return _DataConvert; }
			set { this.SetProperty(ref _DataConvert, value, CreatePropertyChangedAction()); }
		}
		/// <summary>
		/// Byte order only matters when a value spans several bytes. An Unknown field needs more
		/// than one byte. Frame fields and the 2- to 8-byte fields need a conversion other than a
		/// hex string. FrameID never offers it.
		/// </summary>
		private void NeedBigEndian()
		{
			// Runs after HexType, after CntLimit, and whenever the subscribed converter's
			// SelectItem is assigned. For example, CustomByte4 with HexString yields false;
			// switching the converter to any other item fires CtrlChangedEvent and this yields
			// true.
			RecvHexFieldTypeDef hexType = HexType;
			if (hexType == RecvHexFieldTypeDef.Unknown)
			{
				if (CntLimit > 1)
				{
					HasBigEndian = true;
				}
				else
				{
					HasBigEndian = false;
				}
			}
			else if (hexType == RecvHexFieldTypeDef.FrameDataLength ||
				hexType == RecvHexFieldTypeDef.FrameBrs ||
				hexType == RecvHexFieldTypeDef.FrameTimeStamp ||
				hexType == RecvHexFieldTypeDef.FrameData ||
				hexType == RecvHexFieldTypeDef.CustomByte2 || hexType == RecvHexFieldTypeDef.CustomByte3 || hexType == RecvHexFieldTypeDef.CustomByte4 || hexType == RecvHexFieldTypeDef.CustomByte8)
			{
				if (DataConvert != null)
				{
					if (DataConvert.SelectItem != RecvDataConvertTypeDef.HexString)
					{
						HasBigEndian = true;
					}
					else
					{
						HasBigEndian = false;
					}
				}
				else
				{
					HasBigEndian = false;
				}
			}
			else
			{
				HasBigEndian = false;
			}
		}
		private bool _HasBigEndian;
		[Newtonsoft.Json.JsonIgnore]
		public bool HasBigEndian
		{
			get { return _HasBigEndian; }
			set
			{
				this.SetProperty(ref _HasBigEndian, value, CreatePropertyChangedAction());
				// Withdrawing the option also clears IsBigEndian, so an earlier choice cannot stay
				// in force for a field that cannot use it, nor be saved to JSON, where IsBigEndian
				// is kept but HasBigEndian is not.
				if (!_HasBigEndian)
				{
					IsBigEndian = false;
				}
			}
		}
		public bool IsBigEndian
		{
			get { return _IsBigEndian; }
			set { this.SetProperty(ref _IsBigEndian, value, CreatePropertyChangedAction()); }
		}
		public bool PanelShow { get { return _PanelShow; } set { this.SetProperty(ref _PanelShow, value, CreatePropertyChangedAction()); } }
		private double _Number;
		[Newtonsoft.Json.JsonIgnore]
		public double Number
		{
			get { return _Number; }
			set
			{
				// Only the value is stored; listeners learn of it when the timer fires, so a burst
				// of writes within Lengths.DefaultDelay yields one notification.
				_Number = value;
				if (!_isUpdatePending)
				{
					_isUpdatePending = true;
					timerRefresh.Change(Lengths.DefaultDelay, 0);// 触发定时器
				}
			}
		}
		private byte[] _HexData;
		[Newtonsoft.Json.JsonIgnore]
		public byte[] HexData
		{
			get { return _HexData; }
			set
			{
				// value must not be null when CntLimit is nonzero, since its Length is read. With
				// limit 0, or a value already of the limit's length, the caller's array itself is
				// kept, so later changes to it show through.
				if (CntLimit == 0)
				{
					_HexData = value;
				}
				else
				{
					if (value.Length > CntLimit)
					{
						value = value.Take(CntLimit).ToArray<byte>();//超过则保留前值
					}
					else if (value.Length < CntLimit)
					{
						byte[] padding = new byte[CntLimit - value.Length];
						value = value.Concat(padding).ToArray<byte>();//不足则补零
					}
					_HexData = value;
				}
				if (!_isUpdatePending)//不用发送面板Value改变消息
				{
					_isUpdatePending = true;
					timerRefresh.Change(Lengths.DefaultDelay, 0);// 触发定时器
				}

			}
		}

		// 定时器触发的实际数据更新函数
		public void timerRefreshCallback(object state)
		{
			// Disables the timer; with a period of 0 it would not repeat anyway, so this only
			// cancels any due time set since.
			timerRefresh.Change(Timeout.Infinite, 0);
			// Cleared before the notifications, so a write made while they run arms the timer again.
			_isUpdatePending = false;
			this.SetAndRaise(ref _HexData, _HexData, CreatePropertyChangedAction(), nameof(HexData));
			this.SetAndRaise(ref _Number, _Number, CreatePropertyChangedAction(), nameof(Number));
		}
	}//值的结构

	/// <summary>
	/// Conversion settings of one field; everything public is serialized except OptSelectArray.
	/// </summary>
	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
	public class RecvContentDataConvertL3 : ObservableObject
	{
		[Newtonsoft.Json.JsonIgnore]
		public RecvDataConvertTypeDef[] OptSelectArray {
			get { return _OptSelectArray; }
			set { this.SetProperty(ref _OptSelectArray, value, CreatePropertyChangedAction()); }
		}
		public string Name
		{
			get { return _Name; }
			set { this.SetProperty(ref _Name, value, CreatePropertyChangedAction()); }		
		}																				
		/// <summary>
		/// Raised with no arguments on every SelectItem assignment; RecvHexFieldContentL2 hooks it
		/// to rerun NeedBigEndian.
		/// </summary>
		public event SelectItemChangedHandle CtrlChangedEvent;
		public RecvDataConvertTypeDef SelectItem {
			get { return _SelectItem; }
			set
			{
				// The event fires after the new value is stored, so a handler reading SelectItem
				// sees it, but before VNEnum, FifoList and Indicate are reset.
				this.SetProperty(ref _SelectItem, value, CreatePropertyChangedAction());
				if (CtrlChangedEvent != null)
				{
					CtrlChangedEvent();
				}
				// These resets run on every assignment, even of the current value, so setting Enum
				// again replaces VNEnum with a new empty collection and drops its entries; Fifo
				// and FifoList behave the same way.
				if (value == RecvDataConvertTypeDef.Enum)
				{
					VNEnum = new NotifyingCollection<ValueNameClass>();
				}
				else
				{
					VNEnum = null;
				}
				if (value == RecvDataConvertTypeDef.Fifo)
				{
					FifoList = new NotifyingCollection<CurveChannelInfo>();
				}
				else
				{
					FifoList = null;
					// Leaving Fifo also restores channel ordering to its default of true.
					CurveOrderByChannel = true;
				}
				// Indicate survives only for BitIndicator and ByteIndicator.
				if (value != RecvDataConvertTypeDef.BitIndicator && value != RecvDataConvertTypeDef.ByteIndicator)
				{
					Indicate = "";
				}
			}
		}
		public bool ShowCurve {
			get { return _ShowCurve; }
			set { this.SetProperty(ref _ShowCurve, value, CreatePropertyChangedAction()); }
		}
		public string Expression
		{
			get { return _Expression; }
			set {
				// Normalizes spelling, e.g. "Value*MAX" becomes "value*Max"; other forms such as
				// "VALUE" pass unchanged. value must not be null, since Replace is called on it.
				value = value.Replace("Value", "value").Replace("MIN", "Min").Replace("MAX", "Max");
				this.SetProperty(ref _Expression, value, CreatePropertyChangedAction());
			}
		}
		public LineProperty Line
		{
			get { return _Line; }
			set { this.SetProperty(ref _Line, value, CreatePropertyChangedAction()); }
		}
		public string Indicate
		{
			get { return _Indicate; }
			set { this.SetProperty(ref _Indicate, value, CreatePropertyChangedAction()); }
		}
		public NotifyingCollection<ValueNameClass> VNEnum
		{
			get { return _VNEnum; }
			set { this.SetProperty(ref _VNEnum, value, CreatePropertyChangedAction()); }
		}
		public NotifyingCollection<CurveChannelInfo> FifoList
		{
			get { return _FifoList; }
			set { this.SetProperty(ref _FifoList, value, CreatePropertyChangedAction()); }
		}
		// Every conversion is offered unless a table row sets null (raw-data rows offer none).
		private RecvDataConvertTypeDef[] _OptSelectArray = (RecvDataConvertTypeDef[])Enum.GetValues(typeof(RecvDataConvertTypeDef));
		private RecvDataConvertTypeDef _SelectItem;
		private bool _ShowCurve;
		private LineProperty _Line;
		private NotifyingCollection<ValueNameClass> _VNEnum;
		private NotifyingCollection<CurveChannelInfo> _FifoList;
		private string _Name = "数据";
		private string _Expression = "";
		private string _Indicate = "";
		private bool _CurveOrderByChannel = true;
		public bool CurveOrderByChannel
		{
			get { return _CurveOrderByChannel; }
			set { this.SetProperty(ref _CurveOrderByChannel, value, CreatePropertyChangedAction()); }
		}
		/// <summary>
		/// Parameterless handler type for CtrlChangedEvent.
		/// </summary>
		public delegate void SelectItemChangedHandle();

	}
}
