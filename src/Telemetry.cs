/// <summary>
/// Local key/value store for the server notice and the usage record, kept in the registry
/// beside the settings (a subkey of SettingsRegistry._regPath). Nothing is sent anywhere.
/// </summary>
internal static class Telemetry
{
    private const string _telemetryPath = SettingsRegistry._regPath + "\\Telemetry";

    public static string Read(string key, string defaultValue)
    {
        Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_telemetryPath);
        if (regKey == null)
        {
            return defaultValue;
        }
        using (regKey)
        {
            return regKey.GetValue(key, defaultValue) as string ?? defaultValue;
        }
    }

    public static void Write(string key, string value, ref bool written)
    {
        using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_telemetryPath))
        {
            regKey.SetValue(key, value);
        }
        written = true;
    }
}
