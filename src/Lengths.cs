/// <summary>
/// Holds shared defaults and small helpers: preset length lists, byte and text conversion, array
/// comparison, version and name handling, dialog display and expression validation. The static
/// fields are writable shared instances, so a change made through them is seen by every reader.
/// Most string helpers fetch their patterns and format strings from Module calls and then work on
/// the result with Regex, string.Format, System.Version or NCalc. The helpers do not call each
/// other, except that ValidateExpression uses IsNumericType. When no owner is passed, the dialog
/// helpers read the WPF Application's main window.
/// </summary>
internal static class Lengths {
    /// <summary>
    /// Default delay value; it is shared and writable, so a change here applies to every reader.
    /// </summary>
    public static int DefaultDelay = 50;
    public static publicType.RefreshSet RefreshMode = publicType.RefreshSet.Delay;
    /// <summary>
    /// The same sixteen lengths as AllLengths, in the same order, but only 0 through 8 start
    /// enabled; 12 to 64 are listed but disabled.
    /// </summary>
    public static System.Collections.ObjectModel.ObservableCollection<publicType.LenListTypeDef> DefaultLengths = new System.Collections.ObjectModel.ObservableCollection<publicType.LenListTypeDef>()
        {
            new publicType.LenListTypeDef(){Len=0, Enable = true},
            new publicType.LenListTypeDef(){Len=1, Enable = true},
            new publicType.LenListTypeDef(){Len=2, Enable = true},
            new publicType.LenListTypeDef(){Len=3, Enable = true},
            new publicType.LenListTypeDef(){Len=4, Enable = true},
            new publicType.LenListTypeDef(){Len=5, Enable = true},
            new publicType.LenListTypeDef(){Len=6, Enable = true},
            new publicType.LenListTypeDef(){Len=7, Enable = true},
            new publicType.LenListTypeDef(){Len=8, Enable = true},

            new publicType.LenListTypeDef(){Len=12, Enable = false},
            new publicType.LenListTypeDef(){Len=16, Enable = false},
            new publicType.LenListTypeDef(){Len=20, Enable = false},
            new publicType.LenListTypeDef(){Len=24, Enable = false},
            new publicType.LenListTypeDef(){Len=32, Enable = false},
            new publicType.LenListTypeDef(){Len=48, Enable = false},
            new publicType.LenListTypeDef(){Len=64, Enable = false},
        };
    /// <summary>
    /// Every one of the sixteen lengths is enabled here; the items are separate objects from
    /// DefaultLengths, so toggling Enable in one list leaves the other unchanged.
    /// </summary>
    public static System.Collections.ObjectModel.ObservableCollection<publicType.LenListTypeDef> AllLengths = new System.Collections.ObjectModel.ObservableCollection<publicType.LenListTypeDef>()
    {
            new publicType.LenListTypeDef(){Len=0, Enable = true},
            new publicType.LenListTypeDef(){Len=1, Enable = true},
            new publicType.LenListTypeDef(){Len=2, Enable = true},
            new publicType.LenListTypeDef(){Len=3, Enable = true},
            new publicType.LenListTypeDef(){Len=4, Enable = true},
            new publicType.LenListTypeDef(){Len=5, Enable = true},
            new publicType.LenListTypeDef(){Len=6, Enable = true},
            new publicType.LenListTypeDef(){Len=7, Enable = true},
            new publicType.LenListTypeDef(){Len=8, Enable = true},

            new publicType.LenListTypeDef(){Len=12, Enable = true},
            new publicType.LenListTypeDef(){Len=16, Enable = true},
            new publicType.LenListTypeDef(){Len=20, Enable = true},
            new publicType.LenListTypeDef(){Len=24, Enable = true},
            new publicType.LenListTypeDef(){Len=32, Enable = true},
            new publicType.LenListTypeDef(){Len=48, Enable = true},
            new publicType.LenListTypeDef(){Len=64, Enable = true},
    };
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string ToHexString(byte[] data) {
        // Stays empty for null or zero-length input, so the method never returns null.
        string text = "";
        if (data != null) {
            for (int i = 0; i < data.Length; i++) {
                // Each byte is formatted on its own with the same format string, and the separator
                // is added only between bytes, so three bytes give three formatted parts and two
                // separators.
                text += string.Format(Module.ei<string>(780238305), data[i]);
                if (i < data.Length - 1) {
                    text += Module.ei<string>(949078000);
                }
            }
        }
        return text;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static byte[] FromHexString(string text) {
        if (text == null) {
            return null;
        }
        // Two pattern removals strip whatever the patterns match; only the characters that remain
        // are read in pairs below.
        string hex = System.Text.RegularExpressions.Regex.Replace(text, Module.eg<string>(176396656), "");
        hex = new System.Text.RegularExpressions.Regex(Module.ek<string>(-903490855)).Replace(hex, "");
        // An odd count is padded so the pair loop never reads past the end; with five remaining
        // characters the loop would otherwise call Substring(4, 2) and throw.
        if (hex.Length % 2 == 1) {
            hex += Module.ek<string>(1454932902);
        }
        byte[] result;
        // Each pair is parsed as a base-16 byte; any pair that Convert.ToByte rejects makes the
        // whole call return null instead of a partial array, while text that strips down to
        // nothing gives an empty array.
        try {
            System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < hex.Length; i += 2) {
                bytes.Add(System.Convert.ToByte(hex.Substring(i, 2), 16));
            }
            result = bytes.ToArray();
        } catch {
            result = null;
        }
        return result;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string NormalizeText(string text) {
        if (text == null) {
            return null;
        }
        // Strips the same first pattern that ValidateExpression uses, then a second pattern, pads
        // an odd length, and finally rewrites the text with one more pattern and replacement; null
        // passes through as null.
        string result = System.Text.RegularExpressions.Regex.Replace(text, Module.ei<string>(1279170011), "");
        result = new System.Text.RegularExpressions.Regex(Module.eg<string>(609811391)).Replace(result, "");
        if (result.Length % 2 == 1) {
            result += Module.eh<string>(1310023243);
        }
        return System.Text.RegularExpressions.Regex.Replace(result, Module.ej<string>(-1852577746), Module.ej<string>(-1620038622));
    }
    /// <summary>
    /// Both arrays must be non-null because Length is read directly; arrays of different length are
    /// unequal without any byte being compared.
    /// </summary>
    public static bool BytesEqual(byte[] first, byte[] second) {
        if (first.Length != second.Length) {
            return false;
        }
        for (int i = 0; i < first.Length; i++) {
            if (first[i] != second[i]) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Compares only the first count bytes, so later bytes may differ; if either array is shorter
    /// than count the result is false, and a count of zero returns true.
    /// </summary>
    public static bool PrefixEquals(byte[] first, byte[] second, int count) {
        if (first.Length < count || second.Length < count) {
            return false;
        }
        for (int i = 0; i < count; i++) {
            if (first[i] != second[i]) {
                return false;
            }
        }
        return true;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool IsNewerVersion(string current, string candidate) {
        // The order of these checks matters: an empty candidate is never newer, even when current
        // is also empty, and an empty current makes any non-empty candidate newer.
        if (candidate == "") {
            return false;
        }
        if (current == "") {
            return true;
        }
        // Only the first match in each string is parsed; if either match is not a valid
        // System.Version string, including an empty match, the exception is swallowed and the
        // result is false. Matches of 1.2 and 1.10 compare numerically, so 1.10 is newer, and
        // equal versions return false.
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(Module.ek<string>(-727932498));
        string currentText = regex.Match(current).Value;
        string candidateText = regex.Match(candidate).Value;
        try {
            System.Version currentVersion = new System.Version(currentText);
            if (new System.Version(candidateText) > currentVersion) {
                return true;
            }
        } catch {
        }
        return false;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string FormatTypeId(publicType.IDTypeDef type, uint id) {
        // Extended ids and every other id type use different format strings for the same number.
        if (type == publicType.IDTypeDef.EXTENDED_ID) {
            return string.Format(Module.eh<string>(46998159), id);
        }
        return string.Format(Module.eg<string>(1457600275), id);
    }
    public static bool ShowConfirm(string title, string message, System.Windows.Window owner = null) {
        MessageDialog dialog = new MessageDialog(title, message, true);
        // An explicit owner wins; otherwise the main window becomes owner only once it is loaded,
        // and with neither the dialog has no owner.
        if (owner != null) {
            dialog.Owner = owner;
        } else if (System.Windows.Application.Current.MainWindow.IsLoaded) {
            dialog.Owner = System.Windows.Application.Current.MainWindow;
        }
        // ShowDialog blocks until the dialog closes and returns a nullable bool, so closing
        // without a result counts as false.
        return dialog.ShowDialog() == true;
    }
    public static void ShowMessage(string title, string message, System.Windows.Window owner = null) {
        MessageDialog dialog = new MessageDialog(title, message, false);
        if (owner != null) {
            dialog.Owner = owner;
        } else if (System.Windows.Application.Current.MainWindow.IsLoaded) {
            dialog.Owner = System.Windows.Application.Current.MainWindow;
        }
        // Show is non-modal, so this returns at once and the caller cannot learn how the dialog
        // was closed.
        dialog.Show();
    }
    public static string IncrementName(string name) {
        int digitStart = -1;
        // Scans back from the end to find where the trailing digits start. Item9 gives Item10,
        // Name gives Name1, an empty string gives 1, and Copy007 gives Copy8 because parsing drops
        // leading zeros.
        for (int i = name.Length - 1; i >= 0; i--) {
            if (!char.IsDigit(name[i])) {
                break;
            }
            digitStart = i;
        }
        if (digitStart == -1) {
            return name + 1.ToString();
        }
        int number;
        // A digit run too large for int fails TryParse, and the name is returned unchanged.
        if (int.TryParse(name.Substring(digitStart), out number)) {
            number++;
            return name.Substring(0, digitStart) + number.ToString();
        }
        return name;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static publicType.ExpErrType ValidateExpression(string expression) {
        // Checks run in order and the first failure is returned: text that strips to nothing is
        // ErrNull, text lacking the required substring is ErrWithOutX, and only then is NCalc
        // tried.
        if (System.Text.RegularExpressions.Regex.Replace(expression, Module.ei<string>(1279170011), "") == "") {
            return publicType.ExpErrType.ErrNull;
        }
        if (!expression.Contains(Module.ek<string>(-1042317057))) {
            return publicType.ExpErrType.ErrWithOutX;
        }
        publicType.ExpErrType result;
        try {
            NCalc.Expression exp = new NCalc.Expression(expression, NCalc.EvaluateOptions.IgnoreCase);
            // The parameter is set to 1 so the expression can be evaluated once as a trial; the
            // value it yields is only type-checked, never returned.
            exp.Parameters[Module.eh<string>(1566947659)] = 1;
            if (exp.HasErrors()) {
                result = publicType.ExpErrType.ErrHasError;
            } else if (!IsNumericType(exp.Evaluate())) {
                result = publicType.ExpErrType.ErrHasError;
            } else {
                result = publicType.ExpErrType.Success;
            }
        } catch (System.Exception) {
            result = publicType.ExpErrType.ErrHasError;
        }
        return result;
    }
    /// <summary>
    /// Only the eleven built-in numeric types count; null, bool, char and strings of digits all
    /// return false.
    /// </summary>
    public static bool IsNumericType(object value) {
        return value is sbyte
            || value is byte
            || value is short
            || value is ushort
            || value is int
            || value is uint
            || value is long
            || value is ulong
            || value is float
            || value is double
            || value is decimal;
    }
}
