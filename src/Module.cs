// Stand-in for the class that holds this program's hidden strings and resources.
// The strings behind these calls are hidden and are not decoded here: each call returns default(T).
internal static class Module
{
    internal static T eg<T>(int id) { return default(T); }
    internal static T eh<T>(int id) { return default(T); }
    internal static T ei<T>(int id) { return default(T); }
    internal static T ej<T>(int id) { return default(T); }
    internal static T ek<T>(int id) { return default(T); }
}
