using Newtonsoft.Json;
using System;

public partial class SettingsRegistry
{
    /// <summary>
    /// 注册表路径 (HKEY_CURRENT_USER) 与各设置项的名称
    /// </summary>
    internal const string _regPath = "Software\\SOLVALIN\\CanTool";
    private const string _KEY_FULLCLEAR = "FullClear";
    private const string _KEY_SHOWLOGTIME = "ShowLogTime";
    private const string _KEY_SHOWLINECOUNT = "ShowLineCount";
    private const string _KEY_X_GROUP_INDEX = "GroupSelectIndex";
    private const string _KEY_FIRM_PATH = "FirmPath";
    private const string _KEY_PACK_PATH = "PackPath";
    private const string _SYS_VERSION_NOTNOTICE = "SoftVersionNotNotice";
    private const string _FIRM_VERSION_NOTNOTICE = "FirmVersionNotNotice";
    private const string _KEY_DATA_SEND = "PacketSender";
    private const string _KEY_WIN_WIDTH = "WinWidth";
    private const string _KEY_WIN_HEIGHT = "WinHeight";
    private const string _KEY_WIN_MAX = "IsMaxState";
    private const string _KEY_X_FILTER_UT = "UT";
    private const string _KEY_MODE = "Mode";
    private const string _KEY_STANDARD_KEYS = "StdList";
    private const string _KEY_EXTERN_KEYS = "ExtList";

    /// <summary>
    /// 从注册表获取设置
    /// </summary>
    public static void LoadSettings(CanDeviceSettings ms1)
    {
        // 获取注册表项
        Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_regPath);

        // OpenSubKey gives null when nothing has been saved yet, and every setting then keeps its
        // current value.
        if (regKey != null)
        {
            // 读取具体设置
            try
            {
                // Each read passes the current value as its default, so a missing registry value
                // leaves that setting unchanged. Bools were saved as text such as "True", which
                // Convert.ToBoolean parses.
                ms1.IsRead2Log = Convert.ToBoolean(regKey.GetValue("IsRead2Log", ms1.IsRead2Log));
                ms1.IsWrite2Log = Convert.ToBoolean(regKey.GetValue("IsWrite2Log", ms1.IsWrite2Log));
                ms1.ShowDetail = Convert.ToBoolean(regKey.GetValue("ShowDetail", ms1.ShowDetail));
                ms1.FullClear = Convert.ToBoolean(regKey.GetValue(_KEY_FULLCLEAR, ms1.FullClear));
                ms1.ShowLogTime = Convert.ToBoolean(regKey.GetValue(_KEY_SHOWLOGTIME, ms1.ShowLogTime));
                ms1.ShowLineCount = Convert.ToBoolean(regKey.GetValue(_KEY_SHOWLINECOUNT, ms1.ShowLineCount));

                ms1.GroupSelectIndex = Convert.ToInt32(regKey.GetValue(_KEY_X_GROUP_INDEX, ms1.GroupSelectIndex));

                // The cast throws if the value has a non-string kind, and that ends all later
                // reads.
                ms1.FirmPath = (string)regKey.GetValue(_KEY_FIRM_PATH, ms1.FirmPath);
                ms1.PackPath = (string)regKey.GetValue(_KEY_PACK_PATH, ms1.PackPath);
                ms1.SoftVersionNotNotice = (string)regKey.GetValue(_SYS_VERSION_NOTNOTICE, ms1.SoftVersionNotNotice);
                ms1.FirmVersionNotNotice = (string)regKey.GetValue(_FIRM_VERSION_NOTNOTICE, ms1.FirmVersionNotNotice);

                string str0 = (string)regKey.GetValue(_KEY_DATA_SEND, "");
                // A missing or empty value deserializes to null. It is replaced by an empty sender
                // so PacketSender is never null after loading.
                ms1.PacketSender = JsonConvert.DeserializeObject<publicType.PacketSendL1>(str0);
                if (ms1.PacketSender == null)
                {
                    ms1.PacketSender = new publicType.PacketSendL1();
                }

                ms1.WinWidth = Convert.ToInt32(regKey.GetValue(_KEY_WIN_WIDTH, ms1.WinWidth));
                ms1.WinHeight = Convert.ToInt32(regKey.GetValue(_KEY_WIN_HEIGHT, ms1.WinHeight));
                ms1.IsMaxState = Convert.ToBoolean(regKey.GetValue(_KEY_WIN_MAX, ms1.IsMaxState));

                ms1.UT = Convert.ToInt32(regKey.GetValue(_KEY_X_FILTER_UT, ms1.UT));
                // Negative values clamp to 0 before the increment, so the loaded UT is at least 1.
                // A stored -5 gives 1, and a stored 2 gives 3.
                if (ms1.UT < 0)
                {
                    ms1.UT = 0;
                }
                ms1.UT++;

                // Mode was saved as a byte, which SetValue writes as text. Convert.ToByte parses
                // it back before the enum cast.
                ms1.Mode = (publicType.ModeTypeDef)Convert.ToByte(regKey.GetValue(_KEY_MODE, ms1.Mode));

                ms1.CycleLimit= Convert.ToBoolean(regKey.GetValue("IsCycleLimit", ms1.CycleLimit));
                ms1.CycleTimes= Convert.ToInt32(regKey.GetValue("CycleTimes", ms1.CycleTimes));
                ms1.CycleDelay= Convert.ToUInt32(regKey.GetValue("CycleDelay", ms1.CycleDelay));
                ms1.CycleUnit = (publicType.DelayType)Convert.ToByte(regKey.GetValue("CycleUnit", ms1.CycleUnit));
                ms1.CycleCnts= Convert.ToUInt32(regKey.GetValue("CycleCnts", ms1.CycleCnts));
                ms1.CycleAlways= Convert.ToBoolean(regKey.GetValue("IsCycleAlways", ms1.CycleAlways));
                ms1.IDInc = Convert.ToBoolean(regKey.GetValue("IsIdInc", ms1.IDInc));
                ms1.DataInc = Convert.ToBoolean(regKey.GetValue("IsDataInc", ms1.DataInc));
                ms1.DataSin= Convert.ToBoolean(regKey.GetValue("IsDataSin", ms1.DataSin));

                {
                    string str = (string)regKey.GetValue(_KEY_STANDARD_KEYS, "");
                    // Same null rule as PacketSender, applied to each filter list in its own
                    // block.
                    ms1.StdList = JsonConvert.DeserializeObject<NotifyingCollection<publicType.FilterEdit>>(str);
                    if (ms1.StdList == null)
                        ms1.StdList = new NotifyingCollection<publicType.FilterEdit>();
                }
                {
                    string str = (string)regKey.GetValue(_KEY_EXTERN_KEYS, "");
                    ms1.ExtList = JsonConvert.DeserializeObject<NotifyingCollection<publicType.FilterEdit>>(str);
                    if (ms1.ExtList == null)
                        ms1.ExtList = new NotifyingCollection<publicType.FilterEdit>();
                }

                // Runs only when every read above succeeded. Any exception skips the remaining
                // reads and this call.
                ms1.InitFilterLists();
            }
            catch (System.Exception)
            {
            }
            // Also reached after a caught exception, so the key is closed either way.
            regKey.Close();
        }
    }
    
    /// <summary>
    /// 保存设置到注册表
    /// </summary>
    public static void SaveSettings(CanDeviceSettings ms1)
    {
        // 创建或打开注册表项
        Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_regPath);
        // An exception stops the remaining writes. Values already written stay, and the key is
        // still closed afterwards.
        try
        {
            // 将用户选择的设置保存到注册表
            regKey.SetValue("IsRead2Log", ms1.IsRead2Log);
            regKey.SetValue("IsWrite2Log", ms1.IsWrite2Log);
            regKey.SetValue("ShowDetail", ms1.ShowDetail);
            regKey.SetValue(_KEY_FULLCLEAR, ms1.FullClear);
            regKey.SetValue(_KEY_SHOWLOGTIME, ms1.ShowLogTime);
            regKey.SetValue(_KEY_SHOWLINECOUNT, ms1.ShowLineCount);
            regKey.SetValue(_KEY_X_GROUP_INDEX, ms1.GroupSelectIndex);

            // SetValue rejects a null value, so a null path ends the writes here.
            regKey.SetValue(_KEY_FIRM_PATH, ms1.FirmPath);
            regKey.SetValue(_KEY_PACK_PATH, ms1.PackPath);
            regKey.SetValue(_SYS_VERSION_NOTNOTICE, ms1.SoftVersionNotNotice);
            regKey.SetValue(_FIRM_VERSION_NOTNOTICE, ms1.FirmVersionNotNotice);

            string str0 = JsonConvert.SerializeObject(ms1.PacketSender);
            regKey.SetValue(_KEY_DATA_SEND, str0);

            regKey.SetValue(_KEY_WIN_WIDTH, (int)ms1.WinWidth);
            regKey.SetValue(_KEY_WIN_HEIGHT, (int)ms1.WinHeight);
            regKey.SetValue(_KEY_WIN_MAX, ms1.IsMaxState);

            // UT is written as held, and LoadSettings adds 1 when it reads the value back.
            regKey.SetValue(_KEY_X_FILTER_UT, ms1.UT);
            regKey.SetValue(_KEY_MODE, (byte)ms1.Mode);

            regKey.SetValue("IsCycleLimit", ms1.CycleLimit);
            regKey.SetValue("CycleTimes", ms1.CycleTimes);
            regKey.SetValue("CycleDelay", ms1.CycleDelay);
            regKey.SetValue("CycleUnit", (byte)ms1.CycleUnit);
            regKey.SetValue("CycleCnts", ms1.CycleCnts);

            regKey.SetValue("IsCycleAlways", ms1.CycleAlways);
            regKey.SetValue("IsIdInc", ms1.IDInc);
            regKey.SetValue("IsDataInc", ms1.DataInc);
            regKey.SetValue("IsDataSin", ms1.DataSin);

            string str2 = JsonConvert.SerializeObject(ms1.StdList);
            regKey.SetValue(_KEY_STANDARD_KEYS, str2);
            string str1 = JsonConvert.SerializeObject(ms1.ExtList);
            regKey.SetValue(_KEY_EXTERN_KEYS, str1);
        }
        catch (System.Exception)
        {
        }
        regKey.Close();
    }

}
