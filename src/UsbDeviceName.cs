/*
 * Observable label for a USB device. Setting Info stores the device and then derives Name from
 * four uppercased characters of a regex match on its device path plus its BcdDevice number. Name's
 * setter routes through NotifyPropertyExtensions.SetProperty. The label uses the same prefix and
 * slice as UpperHexSuffixConverter, but with its own pattern and a revision suffix.
 */
using System.Text.RegularExpressions;
using MadWizard.WinUSBNet;

internal class UsbDeviceName : ObservableObject
{
	private string name = "";

	private USBDeviceInfo info;

	public string Name
	{
		get
		{
			return name;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref name, value, CreatePropertyChangedAction(), Module.eg<string>(774706588));
		}
	}

	public USBDeviceInfo Info
	{
		get
		{
			return info;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref info, value, CreatePropertyChangedAction(), Module.ek<string>(-502137956));
			string id = GetCaptureValue(MatchRegex(CreateRegex(Module.ek<string>(1117320218), RegexOptions.Singleline), GetDevicePath(value)));
			// The four characters start eight before the end of the match. The match must
			// therefore be at least eight characters long, or Substring throws out of this setter.
			id = ToUpperText(GetSubstring(id, GetLength(id) - 8, 4));
			string prefix = Module.eg<string>(931180374);
			string separator = Module.ej<string>(-410191452);
			int revision = GetBcdDevice(Info);
			// The revision is written in decimal, so a BcdDevice of 0x0100 appears as "256".
			// Assigning through Name rather than the field sends the value through Name's setter
			// and SetProperty.
			Name = ConcatParts(prefix, id, separator, revision.ToString());
		}
	}

	internal static Regex CreateRegex(string pattern, RegexOptions options)
	{
		return new Regex(pattern, options);
	}

	internal static string GetDevicePath(USBDeviceInfo device)
	{
		return device.DevicePath;
	}

	internal static Match MatchRegex(Regex regex, string input)
	{
		return regex.Match(input);
	}

	internal static string GetCaptureValue(Capture capture)
	{
		return capture.Value;
	}

	internal static int GetLength(string text)
	{
		return text.Length;
	}

	internal static string GetSubstring(string text, int start, int length)
	{
		return text.Substring(start, length);
	}

	internal static string ToUpperText(string text)
	{
		return text.ToUpper();
	}

	internal static int GetBcdDevice(USBDeviceInfo device)
	{
		return device.BcdDevice;
	}

	internal static string ConcatParts(string first, string second, string third, string fourth)
	{
		return first + second + third + fourth;
	}
}
