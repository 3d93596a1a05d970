using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace publicType
{
    /// <summary>
    /// One device parameter as read with MSG_COMMON_OUT_GET_PARAM.
    /// </summary>
    public class HardParam
    {
        public param_desc_struct ParamDesc;
        public byte[] ParamContent = new byte[0];
        public string ParamName = "";
        public bool IsRange;
        public param_range_struct Range;
        public bool IsEnum;
        public param_enum_struct EnumDesc;
        public ObservableCollection<ParamEnumUnit> EnumList = new ObservableCollection<ParamEnumUnit>();
        public ParamReadError ErrorType;
    }

    public class ParamEnumUnit
    {
        public uint EnumVal { get; set; }
        public string EnumStr { get; set; }
    }

    /// <summary>
    /// One acceptance filter entry: an ID range ID1..ID2 of one ID type. CanDeviceSettings
    /// renumbers the checked entries when Checked changes.
    /// </summary>
    public class FilterEdit : ObservableObject
    {
        private IDTypeDef _IDType;
        private uint _ID1;
        private uint _ID2;
        private uint _Number;
        private bool _Checked;

        public IDTypeDef IDType { get => _IDType; set => this.SetProperty(ref _IDType, value, CreatePropertyChangedAction()); }
        public uint ID1 { get => _ID1; set => this.SetProperty(ref _ID1, value, CreatePropertyChangedAction()); }
        public uint ID2 { get => _ID2; set => this.SetProperty(ref _ID2, value, CreatePropertyChangedAction()); }
        public uint Number { get => _Number; set => this.SetProperty(ref _Number, value, CreatePropertyChangedAction()); }
        public bool Checked { get => _Checked; set => this.SetProperty(ref _Checked, value, CreatePropertyChangedAction()); }
    }

    /// <summary>
    /// Stored server notice: code 1 with its rows.
    /// </summary>
    public class HttpSoftInfo
    {
        public int code;
        public HttpSoftInfoData data;

        public class HttpSoftInfoData
        {
            public List<HttpSoftInfoRows> rows = new List<HttpSoftInfoRows>();
        }
    }

    public class HttpSoftInfoRows
    {
        public string title;
        public string firmversion;
        public string softversion;
        public string adimages;
        public string adlinks;
        public double adheight;
        public double adwidth;
    }

    /// <summary>
    /// Usage record, kept locally.
    /// </summary>
    public class HttpSoftUseDef
    {
        public string title;
        public string actived;
        public string softversion;
        public string firmversion;
        public int holdtim;
        public string osversion;
        public string eventtrackjson;
        public int ut;
    }

    /// <summary>
    /// Runs an action at once on the calling thread; the state passed is 0.
    /// </summary>
    public class ActionRunner
    {
        private readonly Action<int> action;

        public ActionRunner(Action<int> action)
        {
            this.action = action;
        }

        public void Run()
        {
            action(0);
        }
    }
}
