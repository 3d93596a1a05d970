/*
 * Holds the observable state behind a CAN device view: filter lists, cyclic-send options, log and
 * window preferences, connection and endpoint flags, version strings, bit-timing ranges, error
 * state and traffic counters. Every property setter goes through
 * NotifyPropertyExtensions.SetProperty with an action from CreatePropertyChangedAction, so all
 * changes report through one shared path. Several setters clamp their input or cascade into other
 * properties. Setting OpenStatus to false sets CANStatus to false, and that setter zeroes the
 * frame rates and bus load and clears CycleStatus. The constructor runs InitFilterLists once,
 * which numbers the two filter lists and attaches the handlers that keep them numbered. The public
 * buffers and fields below carry no change notification.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

public class CanDeviceSettings : ObservableObject
{
	/// <summary>
	/// Sizes of the three kinds of byte buffer created per instance below. The receive and transmit
	/// buffers both use LargeBufferSize.
	/// </summary>
	private const int ShortBufferSize = 1024;
	private const int MediumBufferSize = 1030;
	private const int LargeBufferSize = 32774;

	/// <summary>
	/// Defaults for the standard and extended filter counts. Nothing in this class compares them
	/// with the actual sizes of StdList or ExtList.
	/// </summary>
	private uint _filterStdMaxCnt = 28u;
	private uint _filterExtMaxCnt = 8u;
	/// <summary>
	/// The standard and extended lists get their numbering handlers in InitFilterLists. ImportList
	/// is only stored and exposed here and is never renumbered.
	/// </summary>
	private NotifyingCollection<publicType.FilterEdit> _stdList = new NotifyingCollection<publicType.FilterEdit>();
	private NotifyingCollection<publicType.FilterEdit> _extList = new NotifyingCollection<publicType.FilterEdit>();
	private NotifyingCollection<publicType.FilterEdit> _importList = new NotifyingCollection<publicType.FilterEdit>();
	/// <summary>
	/// Starting values for the cyclic-send settings. The CycleDelay and CycleCnts setters fall back
	/// to 10 again when given zero.
	/// </summary>
	private uint _cycleDelay = 10u;
	private publicType.DelayType _cycleUnit = publicType.DelayType.ms;
	private uint _cycleCnts = 10u;
	private bool _cycleAlways;
	private bool _idInc;
	private bool _dataInc;
	private bool _dataSin;
	private bool _cycleStatus;
	private string _cycleTimeSpan = "CYCLE_TIME_SPAN_DEFAULT";
	private bool _cycleLimit;
	private int _cycleTimes = 10;
	/// <summary>
	/// Counts down elsewhere. The setter floors it at zero, and stopping the cycle send resets it
	/// to zero.
	/// </summary>
	private int _cycleRemainTimes;
	private publicType.ModeTypeDef _mode;
	private bool _isRead2Log = true;
	private bool _isWrite2Log;
	private bool _showDetail;
	private bool _fullClear;
	private bool _showLogTime;
	private bool _showLineCount;
	private double _winWidth;
	private double _winHeight;
	private bool _isMaxState;
	private int _ut;
	private bool _expand;
	/// <summary>
	/// Starts at -1, which matches no zero-based position, so no group is selected until one is
	/// assigned.
	/// </summary>
	private int _groupSelectIndex = -1;
	private string _firmPath = "";
	private string _packPath = "";
	private bool _openStatus;
	private string _devicePath = "";
	/// <summary>
	/// All three write-prepare flags start true. Opening the device sets only the first two back to
	/// true.
	/// </summary>
	private bool _ep1WritePrepare = true;
	private bool _ep2WritePrepare = true;
	private bool _ep3WritePrepare = true;
	private int _deviceId;
	private bool _isWaitingResponse;
	private publicType.device_id_enum _waitingDeviceType;
	private byte _waitingResponseType;
	private bool _isCycleSendStart;
	private bool _recvHexParse;
	private string _softVersion = "SOFT_VERSION_DEFAULT";
	private string _softVersionNotNotice = "";
	private string _softVersionUpgrade = "";
	private string _firmVersionNotNotice = "";
	private string _firmVersion = "";
	private string _firmVersionUpgrade = "";
	private bool _firmNewVersionShow;
	private string _firmVersionLast = "";
	private string _hardVersion = "";
	private string _bootVersion = "";
	private bool _debugShow;
	private bool _rtLogSave;
	private bool _canStatus;
	/// <summary>
	/// Allowed minimum and maximum values for each field of the classic bit-timing configuration,
	/// for example a prescaler from 1 to 512. They are set once here and can be swapped as a whole
	/// through CANCustom.
	/// </summary>
	private BitTimingConfig _canCustom = new BitTimingConfig
	{
		PrescalMin = 1,
		PrescalMax = 512,
		Seg1Min = 2,
		Seg1Max = 256,
		Seg2Min = 2,
		Seg2Max = 128,
		SjwMin = 1,
		SjwMax = 128
	};
	/// <summary>
	/// The same kind of ranges for the FD configuration, with narrower maxima such as 32 for the
	/// prescaler and 16 for the second segment.
	/// </summary>
	private BitTimingConfig _fdCustom = new BitTimingConfig
	{
		PrescalMin = 1,
		PrescalMax = 32,
		Seg1Min = 1,
		Seg1Max = 32,
		Seg2Min = 1,
		Seg2Max = 16,
		SjwMin = 1,
		SjwMax = 16
	};
	private bool _showErrLog;
	private byte _rec;
	private byte _tec;
	private publicType.FDErrTypeDef _aErrType;
	private publicType.FDErrTypeDef _dErrType;
	private publicType.FDErrStatusDef _errStatus;
	private ushort _txFrameRate;
	private ushort _rxFrameRate;
	private ushort _allFrameRate;
	private double _busLoad;
	private uint _rxCnt;
	private uint _rxCntFast;
	private uint _txCnt;
	private uint _txCntFast;

	/// <summary>
	/// Plain public fields, so writes to them raise no notification. The buffers are allocated once
	/// per instance at the sizes above.
	/// </summary>
	public publicType.PacketSendL1 PacketSender = new publicType.PacketSendL1();
	public byte[] ShortDataBuffer = new byte[ShortBufferSize];
	public byte[] MediumDataBuffer = new byte[MediumBufferSize];
	public byte[] RxDataBuffer = new byte[LargeBufferSize];
	public byte[] TxDataBuffer = new byte[LargeBufferSize];
	public bool IsConnected;
	/// <summary>
	/// Holds the UTC time at construction until some other code overwrites it.
	/// </summary>
	public DateTime LastUpdateTime = DateTime.UtcNow;

	/// <summary>
	/// Default 28. It is a plain stored value with no range check.
	/// </summary>
	public uint FilterStdMaxCnt
	{
		get { return _filterStdMaxCnt; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _filterStdMaxCnt, value, CreatePropertyChangedAction(), nameof(FilterStdMaxCnt)); }
	}

	public uint FilterExtMaxCnt
	{
		get { return _filterExtMaxCnt; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _filterExtMaxCnt, value, CreatePropertyChangedAction(), nameof(FilterExtMaxCnt)); }
	}

	/// <summary>
	/// Replacing the collection through this setter does not move the numbering handlers. They stay
	/// on whatever instance InitFilterLists saw.
	/// </summary>
	public NotifyingCollection<publicType.FilterEdit> StdList
	{
		get { return _stdList; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _stdList, value, CreatePropertyChangedAction(), nameof(StdList)); }
	}

	public NotifyingCollection<publicType.FilterEdit> ExtList
	{
		get { return _extList; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _extList, value, CreatePropertyChangedAction(), nameof(ExtList)); }
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public CanDeviceSettings()
	{
		// Both lists are new and empty at this point, so the call mainly attaches the change
		// handlers.
		InitFilterLists();
	}

	/// <summary>
	/// Sets the ID type on every entry of each list and then numbers the checked entries from zero,
	/// separately for each list. Unchecked entries get 0 as well. For flags [true, false, true],
	/// the numbers come out 0, 0, 1.
	/// </summary>
	public void InitFilterLists()
	{
		foreach (publicType.FilterEdit item in StdList)
		{
			item.IDType = publicType.IDTypeDef.STANDARD_ID;
		}
		foreach (publicType.FilterEdit item in ExtList)
		{
			item.IDType = publicType.IDTypeDef.EXTENDED_ID;
		}
		// Both loops follow the same rule as the two handlers below, so a list numbered here
		// matches one renumbered after a later change.
		uint num = default(uint);
		foreach (publicType.FilterEdit item in StdList)
		{
			item.Number = 0u;
			if (item.Checked)
			{
				item.Number = num++;
			}
		}
		// The counter restarts for the extended list, so standard and extended numbers are
		// independent of each other.
		num = 0u;
		foreach (publicType.FilterEdit item in ExtList)
		{
			item.Number = 0u;
			if (item.Checked)
			{
				item.Number = num++;
			}
		}
		// The handlers attach to the instances that StdList and ExtList hold right now. Both lists
		// share the same two handlers, and each handler works out which list to renumber from its
		// sender.
		StdList.CollectionChanged += new NotifyCollectionChangedEventHandler(OnFilterListChanged);
		StdList.ItemPropertyChanged += new NotifyingCollection<publicType.FilterEdit>.ItemPropertyChangedHandler(OnFilterItemPropertyChanged);
		ExtList.CollectionChanged += new NotifyCollectionChangedEventHandler(OnFilterListChanged);
		ExtList.ItemPropertyChanged += new NotifyingCollection<publicType.FilterEdit>.ItemPropertyChangedHandler(OnFilterItemPropertyChanged);
	}

	/// <summary>
	/// Renumbers the list that raised the event after an add, remove, replace or move. Reset events
	/// are skipped, so clearing a list leaves nothing to renumber, and items added afterwards
	/// trigger their own events.
	/// </summary>
	private void OnFilterListChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		NotifyingCollection<publicType.FilterEdit> list = sender as NotifyingCollection<publicType.FilterEdit>;
		if (e.Action == NotifyCollectionChangedAction.Reset)
		{
			return;
		}
		if (list == null)
		{
			return;
		}
		// Counts only checked items. The first checked item and every unchecked item all end up
		// with Number 0.
		uint num = 0u;
		foreach (publicType.FilterEdit item in list)
		{
			item.Number = 0u;
			if (item.Checked)
			{
				item.Number = num++;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnFilterItemPropertyChanged(object sender, object itemSender, PropertyChangedEventArgs e)
	{
		// Only a change to Checked can alter the numbering. The name test also stops renumbering
		// from reacting to the Number values this loop writes.
		if (e.PropertyName != "Checked")
		{
			return;
		}
		NotifyingCollection<publicType.FilterEdit> list = sender as NotifyingCollection<publicType.FilterEdit>;
		if (list == null)
		{
			return;
		}
		// Renumbers the whole list, not just the toggled item, because unchecking one entry shifts
		// every checked entry after it. For example, [0, 1, 2] becomes [0, 0, 1] when the middle
		// entry is unchecked.
		uint num = 0u;
		foreach (publicType.FilterEdit item in list)
		{
			item.Number = 0u;
			if (item.Checked)
			{
				item.Number = num++;
			}
		}
	}

	public NotifyingCollection<publicType.FilterEdit> ImportList
	{
		get { return _importList; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _importList, value, CreatePropertyChangedAction(), nameof(ImportList)); }
	}

	/// <summary>
	/// Zero is treated as "not set" and replaced by 10 before storing, so the delay is never zero.
	/// </summary>
	public uint CycleDelay
	{
		get { return _cycleDelay; }
		set
		{
			if (value == 0u)
			{
				value = 10u;
			}
			NotifyPropertyExtensions.SetProperty(this, ref _cycleDelay, value, CreatePropertyChangedAction(), nameof(CycleDelay));
		}
	}

	public publicType.DelayType CycleUnit
	{
		get { return _cycleUnit; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _cycleUnit, value, CreatePropertyChangedAction(), nameof(CycleUnit)); }
	}

	/// <summary>
	/// Same zero-to-10 fallback as CycleDelay, so the stored count stays at 1 or more.
	/// </summary>
	public uint CycleCnts
	{
		get { return _cycleCnts; }
		set
		{
			if (value == 0u)
			{
				value = 10u;
			}
			NotifyPropertyExtensions.SetProperty(this, ref _cycleCnts, value, CreatePropertyChangedAction(), nameof(CycleCnts));
		}
	}

	public bool CycleAlways
	{
		get { return _cycleAlways; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _cycleAlways, value, CreatePropertyChangedAction(), nameof(CycleAlways)); }
	}

	public bool IDInc
	{
		get { return _idInc; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _idInc, value, CreatePropertyChangedAction(), nameof(IDInc)); }
	}

	/// <summary>
	/// DataInc and DataSin exclude each other. Turning one on turns the other off. The call into
	/// the other setter passes false, so it does not call back.
	/// </summary>
	public bool DataInc
	{
		get { return _dataInc; }
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _dataInc, value, CreatePropertyChangedAction(), nameof(DataInc));
			// The other flag is cleared only after this value is stored. Setting DataInc to false
			// leaves DataSin as it is.
			if (value)
			{
				DataSin = false;
			}
		}
	}

	public bool DataSin
	{
		get { return _dataSin; }
		set
		{
			// Mirror of DataInc. Setting DataSin to true clears DataInc, and setting it to false
			// changes nothing else.
			NotifyPropertyExtensions.SetProperty(this, ref _dataSin, value, CreatePropertyChangedAction(), nameof(DataSin));
			if (value)
			{
				DataInc = false;
			}
		}
	}

	public bool CycleStatus
	{
		get { return _cycleStatus; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _cycleStatus, value, CreatePropertyChangedAction(), nameof(CycleStatus)); }
	}

	public string CycleTimeSpan
	{
		get { return _cycleTimeSpan; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _cycleTimeSpan, value, CreatePropertyChangedAction(), nameof(CycleTimeSpan)); }
	}

	public bool CycleLimit
	{
		get { return _cycleLimit; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _cycleLimit, value, CreatePropertyChangedAction(), nameof(CycleLimit)); }
	}

	/// <summary>
	/// Values of zero or below are stored as 1. For example, -5 becomes 1, so the repeat count is
	/// at least 1.
	/// </summary>
	public int CycleTimes
	{
		get { return _cycleTimes; }
		set
		{
			if (value <= 0)
			{
				value = 1;
			}
			NotifyPropertyExtensions.SetProperty(this, ref _cycleTimes, value, CreatePropertyChangedAction(), nameof(CycleTimes));
		}
	}

	/// <summary>
	/// Negative values are stored as 0, so a countdown that overshoots stops at zero.
	/// </summary>
	public int CycleRemainTimes
	{
		get { return _cycleRemainTimes; }
		set
		{
			if (value < 0)
			{
				value = 0;
			}
			NotifyPropertyExtensions.SetProperty(this, ref _cycleRemainTimes, value, CreatePropertyChangedAction(), nameof(CycleRemainTimes));
		}
	}

	public publicType.ModeTypeDef Mode
	{
		get { return _mode; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _mode, value, CreatePropertyChangedAction(), nameof(Mode)); }
	}

	public bool IsRead2Log
	{
		get { return _isRead2Log; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _isRead2Log, value, CreatePropertyChangedAction(), nameof(IsRead2Log)); }
	}

	public bool IsWrite2Log
	{
		get { return _isWrite2Log; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _isWrite2Log, value, CreatePropertyChangedAction(), nameof(IsWrite2Log)); }
	}

	public bool ShowDetail
	{
		get { return _showDetail; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _showDetail, value, CreatePropertyChangedAction(), nameof(ShowDetail)); }
	}

	public bool FullClear
	{
		get { return _fullClear; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _fullClear, value, CreatePropertyChangedAction(), nameof(FullClear)); }
	}

	public bool ShowLogTime
	{
		get { return _showLogTime; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _showLogTime, value, CreatePropertyChangedAction(), nameof(ShowLogTime)); }
	}

	public bool ShowLineCount
	{
		get { return _showLineCount; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _showLineCount, value, CreatePropertyChangedAction(), nameof(ShowLineCount)); }
	}

	public double WinWidth
	{
		get { return _winWidth; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _winWidth, value, CreatePropertyChangedAction(), nameof(WinWidth)); }
	}

	public double WinHeight
	{
		get { return _winHeight; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _winHeight, value, CreatePropertyChangedAction(), nameof(WinHeight)); }
	}

	public bool IsMaxState
	{
		get { return _isMaxState; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _isMaxState, value, CreatePropertyChangedAction(), nameof(IsMaxState)); }
	}

	/// <summary>
	/// Plain stored integer with no checks.
	/// </summary>
	public int UT
	{
		get { return _ut; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _ut, value, CreatePropertyChangedAction(), nameof(UT)); }
	}

	public bool Expand
	{
		get { return _expand; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _expand, value, CreatePropertyChangedAction(), nameof(Expand)); }
	}

	public int GroupSelectIndex
	{
		get { return _groupSelectIndex; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _groupSelectIndex, value, CreatePropertyChangedAction(), nameof(GroupSelectIndex)); }
	}

	public string FirmPath
	{
		get { return _firmPath; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _firmPath, value, CreatePropertyChangedAction(), nameof(FirmPath)); }
	}

	public string PackPath
	{
		get { return _packPath; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _packPath, value, CreatePropertyChangedAction(), nameof(PackPath)); }
	}

	/// <summary>
	/// Cascades after storing. Opening re-arms the write-prepare flags for the first two endpoints
	/// and leaves EP3WritePrepare untouched. Closing clears DevicePath and sets CANStatus to false.
	/// </summary>
	public bool OpenStatus
	{
		get { return _openStatus; }
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _openStatus, value, CreatePropertyChangedAction(), nameof(OpenStatus));
			if (value)
			{
				EP1WritePrepare = true;
				EP2WritePrepare = true;
			}
			else
			{
				DevicePath = "";
				// Going through the property, not the field, so the CANStatus setter also zeroes
				// the rates and bus load and sets CycleStatus to false.
				CANStatus = false;
			}
		}
	}

	public string DevicePath
	{
		get { return _devicePath; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _devicePath, value, CreatePropertyChangedAction(), nameof(DevicePath)); }
	}

	public int DeviceID
	{
		get { return _deviceId; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _deviceId, value, CreatePropertyChangedAction(), nameof(DeviceID)); }
	}

	public bool EP1WritePrepare
	{
		get { return _ep1WritePrepare; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _ep1WritePrepare, value, CreatePropertyChangedAction(), nameof(EP1WritePrepare)); }
	}

	public bool EP2WritePrepare
	{
		get { return _ep2WritePrepare; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _ep2WritePrepare, value, CreatePropertyChangedAction(), nameof(EP2WritePrepare)); }
	}

	public bool EP3WritePrepare
	{
		get { return _ep3WritePrepare; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _ep3WritePrepare, value, CreatePropertyChangedAction(), nameof(EP3WritePrepare)); }
	}

	public bool IsWaitingResponse
	{
		get { return _isWaitingResponse; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _isWaitingResponse, value, CreatePropertyChangedAction(), nameof(IsWaitingResponse)); }
	}

	public publicType.device_id_enum WaitingDeviceType
	{
		get { return _waitingDeviceType; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _waitingDeviceType, value, CreatePropertyChangedAction(), nameof(WaitingDeviceType)); }
	}

	public byte WaitingResponseType
	{
		get { return _waitingResponseType; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _waitingResponseType, value, CreatePropertyChangedAction(), nameof(WaitingResponseType)); }
	}

	/// <summary>
	/// Stopping the cycle send resets CycleRemainTimes to 0. Starting it leaves the remaining count
	/// for other code to set.
	/// </summary>
	public bool IsCycleSendStart
	{
		get { return _isCycleSendStart; }
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _isCycleSendStart, value, CreatePropertyChangedAction(), nameof(IsCycleSendStart));
			if (!value)
			{
				CycleRemainTimes = 0;
			}
		}
	}

	public bool RecvHexParse
	{
		get { return _recvHexParse; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _recvHexParse, value, CreatePropertyChangedAction(), nameof(RecvHexParse)); }
	}

	public string SoftVersion
	{
		get { return _softVersion; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _softVersion, value, CreatePropertyChangedAction(), nameof(SoftVersion)); }
	}

	public string SoftVersionNotNotice
	{
		get { return _softVersionNotNotice; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _softVersionNotNotice, value, CreatePropertyChangedAction(), nameof(SoftVersionNotNotice)); }
	}

	public string SoftVersionUpgrade
	{
		get { return _softVersionUpgrade; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _softVersionUpgrade, value, CreatePropertyChangedAction(), nameof(SoftVersionUpgrade)); }
	}

	public string FirmVersionNotNotice
	{
		get { return _firmVersionNotNotice; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _firmVersionNotNotice, value, CreatePropertyChangedAction(), nameof(FirmVersionNotNotice)); }
	}

	/// <summary>
	/// Recomputes FirmNewVersionShow from the stored FirmVersion and FirmVersionUpgrade. The flag
	/// is true only when FirmVersion is non-empty and Lengths.IsNewerVersion returns true for the
	/// pair.
	/// </summary>
	public string FirmVersion
	{
		get { return _firmVersion; }
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _firmVersion, value, CreatePropertyChangedAction(), nameof(FirmVersion));
			if (FirmVersion != "" && Lengths.IsNewerVersion(FirmVersion, FirmVersionUpgrade))
			{
				FirmNewVersionShow = true;
			}
			else
			{
				FirmNewVersionShow = false;
			}
			// Only non-empty values are copied, so FirmVersionLast keeps the last reported version
			// after FirmVersion is cleared to "".
			if (value != "")
			{
				FirmVersionLast = value;
			}
		}
	}

	/// <summary>
	/// Repeats the same check as FirmVersion, so the flag is correct whichever of the two strings
	/// is set last.
	/// </summary>
	public string FirmVersionUpgrade
	{
		get { return _firmVersionUpgrade; }
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _firmVersionUpgrade, value, CreatePropertyChangedAction(), nameof(FirmVersionUpgrade));
			if (FirmVersion != "" && Lengths.IsNewerVersion(FirmVersion, FirmVersionUpgrade))
			{
				FirmNewVersionShow = true;
			}
			else
			{
				FirmNewVersionShow = false;
			}
		}
	}

	public bool FirmNewVersionShow
	{
		get { return _firmNewVersionShow; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _firmNewVersionShow, value, CreatePropertyChangedAction(), nameof(FirmNewVersionShow)); }
	}

	public string FirmVersionLast
	{
		get { return _firmVersionLast; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _firmVersionLast, value, CreatePropertyChangedAction(), nameof(FirmVersionLast)); }
	}

	public string HardVersion
	{
		get { return _hardVersion; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _hardVersion, value, CreatePropertyChangedAction(), nameof(HardVersion)); }
	}

	public string BootVersion
	{
		get { return _bootVersion; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _bootVersion, value, CreatePropertyChangedAction(), nameof(BootVersion)); }
	}

	public bool DebugShow
	{
		get { return _debugShow; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _debugShow, value, CreatePropertyChangedAction(), nameof(DebugShow)); }
	}

	public bool RTLogSave
	{
		get { return _rtLogSave; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _rtLogSave, value, CreatePropertyChangedAction(), nameof(RTLogSave)); }
	}

	/// <summary>
	/// When the CAN status goes false, the live traffic figures are zeroed and the cycle status is
	/// cleared. Going true resets nothing.
	/// </summary>
	public bool CANStatus
	{
		get { return _canStatus; }
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _canStatus, value, CreatePropertyChangedAction(), nameof(CANStatus));
			if (!value)
			{
				// These go through their properties, so each reset raises its own notification.
				TxFrameRate = 0;
				RxFrameRate = 0;
				BusLoad = 0d;
				AllFrameRate = 0;
				CycleStatus = false;
			}
		}
	}

	/// <summary>
	/// Replaces the whole range object. Edits to fields inside the existing instance do not go
	/// through this setter.
	/// </summary>
	public BitTimingConfig CANCustom
	{
		get { return _canCustom; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _canCustom, value, CreatePropertyChangedAction(), nameof(CANCustom)); }
	}

	public BitTimingConfig FDCustom
	{
		get { return _fdCustom; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _fdCustom, value, CreatePropertyChangedAction(), nameof(FDCustom)); }
	}

	public bool ShowErrLog
	{
		get { return _showErrLog; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _showErrLog, value, CreatePropertyChangedAction(), nameof(ShowErrLog)); }
	}

	/// <summary>
	/// Single-byte values, so they are limited to the range 0 to 255 by their type.
	/// </summary>
	public byte REC
	{
		get { return _rec; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _rec, value, CreatePropertyChangedAction(), nameof(REC)); }
	}

	public byte TEC
	{
		get { return _tec; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _tec, value, CreatePropertyChangedAction(), nameof(TEC)); }
	}

	public publicType.FDErrTypeDef AErrType
	{
		get { return _aErrType; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _aErrType, value, CreatePropertyChangedAction(), nameof(AErrType)); }
	}

	public publicType.FDErrTypeDef DErrType
	{
		get { return _dErrType; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _dErrType, value, CreatePropertyChangedAction(), nameof(DErrType)); }
	}

	public publicType.FDErrStatusDef ErrStatus
	{
		get { return _errStatus; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _errStatus, value, CreatePropertyChangedAction(), nameof(ErrStatus)); }
	}

	/// <summary>
	/// The ushort rates cap at 65535 by type. They are set to 0 whenever CANStatus becomes false.
	/// </summary>
	public ushort TxFrameRate
	{
		get { return _txFrameRate; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _txFrameRate, value, CreatePropertyChangedAction(), nameof(TxFrameRate)); }
	}

	public ushort RxFrameRate
	{
		get { return _rxFrameRate; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _rxFrameRate, value, CreatePropertyChangedAction(), nameof(RxFrameRate)); }
	}

	public ushort AllFrameRate
	{
		get { return _allFrameRate; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _allFrameRate, value, CreatePropertyChangedAction(), nameof(AllFrameRate)); }
	}

	public double BusLoad
	{
		get { return _busLoad; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _busLoad, value, CreatePropertyChangedAction(), nameof(BusLoad)); }
	}

	/// <summary>
	/// The counters are plain uint values with no reset in this class. ClearErrorState and the
	/// CANStatus cascade both leave them alone.
	/// </summary>
	public uint RxCnt
	{
		get { return _rxCnt; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _rxCnt, value, CreatePropertyChangedAction(), nameof(RxCnt)); }
	}

	public uint RxCntFast
	{
		get { return _rxCntFast; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _rxCntFast, value, CreatePropertyChangedAction(), nameof(RxCntFast)); }
	}

	public uint TxCnt
	{
		get { return _txCnt; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _txCnt, value, CreatePropertyChangedAction(), nameof(TxCnt)); }
	}

	public uint TxCntFast
	{
		get { return _txCntFast; }
		set { NotifyPropertyExtensions.SetProperty(this, ref _txCntFast, value, CreatePropertyChangedAction(), nameof(TxCntFast)); }
	}

	/// <summary>
	/// Puts REC, TEC, both error types and the error status back to their neutral values through
	/// the properties, so each change is notified. The frame counters, rates and bus load are not
	/// touched.
	/// </summary>
	public void ClearErrorState()
	{
		REC = 0;
		TEC = 0;
		AErrType = publicType.FDErrTypeDef.None;
		DErrType = publicType.FDErrTypeDef.None;
		ErrStatus = publicType.FDErrStatusDef.ErrNormal;
	}
}
