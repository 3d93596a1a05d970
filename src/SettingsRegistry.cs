/*
 * Persists a CanDeviceSettings object under a fixed HKEY_CURRENT_USER subkey and restores it.
 * SaveSettings writes scalars directly and writes the packet sender and both filter lists as JSON
 * text. LoadSettings reads the same names back, converting each value and parsing the JSON. Both
 * methods share the name constants, so a value read must use the name it was written under. Both
 * swallow every exception, so a failure leaves settings partly loaded or partly saved without any
 * report.
 */
using Newtonsoft.Json;
using System;

public partial class SettingsRegistry
{
    /// <summary>
    /// 注册表路径 (HKEY_CURRENT_USER) 与各设置项的名称
    /// </summary>
    internal const string _regPath = "Software\\SOLVALIN\\CanTool";
    /// <summary>
    /// These are the stored registry value names. Changing one orphans data already saved under the
    /// old name.
    /// </summary>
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
    public static void LoadSettings(CanDeviceSettings settings)
    {
        // 获取注册表项
        Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_regPath);

        // When the subkey does not exist yet, every setting is left at its current value.
        if (regKey != null)
        {
            // 读取具体设置
            try
            {
                // Each read passes the current property as the default, so a missing value leaves
                // that property unchanged. Booleans were written as text, which Convert.ToBoolean
                // parses back.
                settings.IsRead2Log = Convert.ToBoolean(regKey.GetValue("IsRead2Log", settings.IsRead2Log));
                settings.IsWrite2Log = Convert.ToBoolean(regKey.GetValue("IsWrite2Log", settings.IsWrite2Log));
                settings.ShowDetail = Convert.ToBoolean(regKey.GetValue("ShowDetail", settings.ShowDetail));
                settings.FullClear = Convert.ToBoolean(regKey.GetValue(_KEY_FULLCLEAR, settings.FullClear));
                settings.ShowLogTime = Convert.ToBoolean(regKey.GetValue(_KEY_SHOWLOGTIME, settings.ShowLogTime));
                settings.ShowLineCount = Convert.ToBoolean(regKey.GetValue(_KEY_SHOWLINECOUNT, settings.ShowLineCount));

                settings.GroupSelectIndex = Convert.ToInt32(regKey.GetValue(_KEY_X_GROUP_INDEX, settings.GroupSelectIndex));

                settings.FirmPath = (string)regKey.GetValue(_KEY_FIRM_PATH, settings.FirmPath);
                settings.PackPath = (string)regKey.GetValue(_KEY_PACK_PATH, settings.PackPath);
                settings.SoftVersionNotNotice = (string)regKey.GetValue(_SYS_VERSION_NOTNOTICE, settings.SoftVersionNotNotice);
                settings.FirmVersionNotNotice = (string)regKey.GetValue(_FIRM_VERSION_NOTNOTICE, settings.FirmVersionNotNotice);

                // An absent value yields empty text. When the JSON yields null, a fresh default
                // sender replaces it.
                string senderJson = (string)regKey.GetValue(_KEY_DATA_SEND, "");
                settings.PacketSender = JsonConvert.DeserializeObject<publicType.PacketSendL1>(senderJson);
                if (settings.PacketSender == null)
                {
                    settings.PacketSender = new publicType.PacketSendL1();
                }

                settings.WinWidth = Convert.ToInt32(regKey.GetValue(_KEY_WIN_WIDTH, settings.WinWidth));
                settings.WinHeight = Convert.ToInt32(regKey.GetValue(_KEY_WIN_HEIGHT, settings.WinHeight));
                settings.IsMaxState = Convert.ToBoolean(regKey.GetValue(_KEY_WIN_MAX, settings.IsMaxState));

                // Negative stored values are raised to 0, then UT is incremented on every load.
                // SaveSettings writes the incremented value back, so a stored 5 loads as 6 and,
                // once saved, loads as 7 next time.
                settings.UT = Convert.ToInt32(regKey.GetValue(_KEY_X_FILTER_UT, settings.UT));
                if (settings.UT < 0)
                {
                    settings.UT = 0;
                }
                settings.UT++;

                // Mode and CycleUnit are stored as a byte and cast back to their enum types.
                settings.Mode = (publicType.ModeTypeDef)Convert.ToByte(regKey.GetValue(_KEY_MODE, settings.Mode));

                settings.CycleLimit= Convert.ToBoolean(regKey.GetValue("IsCycleLimit", settings.CycleLimit));
                settings.CycleTimes= Convert.ToInt32(regKey.GetValue("CycleTimes", settings.CycleTimes));
                settings.CycleDelay= Convert.ToUInt32(regKey.GetValue("CycleDelay", settings.CycleDelay));
                settings.CycleUnit = (publicType.DelayType)Convert.ToByte(regKey.GetValue("CycleUnit", settings.CycleUnit));
                settings.CycleCnts= Convert.ToUInt32(regKey.GetValue("CycleCnts", settings.CycleCnts));
                settings.CycleAlways= Convert.ToBoolean(regKey.GetValue("IsCycleAlways", settings.CycleAlways));
                settings.IDInc = Convert.ToBoolean(regKey.GetValue("IsIdInc", settings.IDInc));
                settings.DataInc = Convert.ToBoolean(regKey.GetValue("IsDataInc", settings.DataInc));
                settings.DataSin= Convert.ToBoolean(regKey.GetValue("IsDataSin", settings.DataSin));

                {
                    // Each filter list falls back to an empty collection when its JSON is absent
                    // or parses to null, so InitFilterLists below receives non-null lists.
                    string str = (string)regKey.GetValue(_KEY_STANDARD_KEYS, "");
                    settings.StdList = JsonConvert.DeserializeObject<NotifyingCollection<publicType.FilterEdit>>(str);
                    if (settings.StdList == null)
                        settings.StdList = new NotifyingCollection<publicType.FilterEdit>();
                }
                {
                    string str = (string)regKey.GetValue(_KEY_EXTERN_KEYS, "");
                    settings.ExtList = JsonConvert.DeserializeObject<NotifyingCollection<publicType.FilterEdit>>(str);
                    if (settings.ExtList == null)
                        settings.ExtList = new NotifyingCollection<publicType.FilterEdit>();
                }

                // Runs only when every earlier read succeeded. An exception anywhere above skips
                // this call and the remaining reads, and keeps the values already assigned.
                settings.InitFilterLists();
            }
            catch (System.Exception)
            {
            }
            // Closed after the try so the key is released even when a read failed.
            regKey.Close();
        }
    }
    
    /// <summary>
    /// 保存设置到注册表
    /// </summary>
    public static void SaveSettings(CanDeviceSettings settings)
    {
        // 创建或打开注册表项
        Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_regPath);
        // CreateSubKey opens the key for writing and creates it on first save. It sits outside the
        // try, so a failure there propagates to the caller.
        try
        {
            // 将用户选择的设置保存到注册表
            regKey.SetValue("IsRead2Log", settings.IsRead2Log);
            regKey.SetValue("IsWrite2Log", settings.IsWrite2Log);
            regKey.SetValue("ShowDetail", settings.ShowDetail);
            regKey.SetValue(_KEY_FULLCLEAR, settings.FullClear);
            regKey.SetValue(_KEY_SHOWLOGTIME, settings.ShowLogTime);
            regKey.SetValue(_KEY_SHOWLINECOUNT, settings.ShowLineCount);
            regKey.SetValue(_KEY_X_GROUP_INDEX, settings.GroupSelectIndex);

            regKey.SetValue(_KEY_FIRM_PATH, settings.FirmPath);
            regKey.SetValue(_KEY_PACK_PATH, settings.PackPath);
            regKey.SetValue(_SYS_VERSION_NOTNOTICE, settings.SoftVersionNotNotice);
            regKey.SetValue(_FIRM_VERSION_NOTNOTICE, settings.FirmVersionNotNotice);

            // The packet sender is stored as a single JSON string so LoadSettings can rebuild the
            // whole object in one deserialization.
            regKey.SetValue(_KEY_DATA_SEND, JsonConvert.SerializeObject(settings.PacketSender));

            // Window size is cast to int so it is stored as a 32-bit number that Convert.ToInt32
            // reads back.
            regKey.SetValue(_KEY_WIN_WIDTH, (int)settings.WinWidth);
            regKey.SetValue(_KEY_WIN_HEIGHT, (int)settings.WinHeight);
            regKey.SetValue(_KEY_WIN_MAX, settings.IsMaxState);

            // UT is saved as currently held, including the increment applied at load.
            regKey.SetValue(_KEY_X_FILTER_UT, settings.UT);
            regKey.SetValue(_KEY_MODE, (byte)settings.Mode);

            regKey.SetValue("IsCycleLimit", settings.CycleLimit);
            regKey.SetValue("CycleTimes", settings.CycleTimes);
            regKey.SetValue("CycleDelay", settings.CycleDelay);
            regKey.SetValue("CycleUnit", (byte)settings.CycleUnit);
            regKey.SetValue("CycleCnts", settings.CycleCnts);

            regKey.SetValue("IsCycleAlways", settings.CycleAlways);
            regKey.SetValue("IsIdInc", settings.IDInc);
            regKey.SetValue("IsDataInc", settings.DataInc);
            regKey.SetValue("IsDataSin", settings.DataSin);

            // Filter lists are serialized whole. Their stored shape must stay compatible with
            // FilterEdit for LoadSettings to parse them.
            regKey.SetValue(_KEY_STANDARD_KEYS, JsonConvert.SerializeObject(settings.StdList));
            regKey.SetValue(_KEY_EXTERN_KEYS, JsonConvert.SerializeObject(settings.ExtList));
        }
        catch (System.Exception)
        {
        }
        // Reached after a write failure too, since the catch swallows it. Writes made before the
        // failure remain.
        regKey.Close();
    }

}
