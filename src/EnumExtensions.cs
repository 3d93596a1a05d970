public static class EnumExtensions {
    public static string GetDescription(this System.Enum value) {
        // The field is looked up by the ToString() name, so only values that match a single named
        // member can have a description; any other value has no field and shows its name.
        System.Reflection.FieldInfo field = GetFieldInfo(GetTypeOf(value), ToText(value));
        System.ComponentModel.DescriptionAttribute attribute = field == null ? null : System.Reflection.CustomAttributeExtensions.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>(field);
        string text;
        if (attribute == null) {
            text = null;
        } else {
            text = GetDescriptionText(attribute);
        }
        // With no attribute, or a null Description, the enum name is returned.
        if (text == null) {
            text = ToText(value);
        }
        return text;
    }
    internal static System.Type GetTypeOf(object value) {
        return value.GetType();
    }
    internal static string ToText(object value) {
        return value.ToString();
    }
    internal static System.Reflection.FieldInfo GetFieldInfo(System.Type type, string name) {
        return type.GetField(name);
    }
    internal static string GetDescriptionText(System.ComponentModel.DescriptionAttribute attribute) {
        return attribute.Description;
    }
}
