/*
 * Holds a byte length and an on/off flag, enabled by default, each set through the base class's
 * property-change helper.
 */
namespace publicType;

public class LenListTypeDef : ObservableObject
{
	private byte _Len;

	private bool _Enable = true;

	public byte Len
	{
		get
		{
			return _Len;
		}
		set
		{
			this.SetProperty(ref _Len, value, CreatePropertyChangedAction());
		}
	}

	public bool Enable
	{
		get
		{
			return _Enable;
		}
		set
		{
			this.SetProperty(ref _Enable, value, CreatePropertyChangedAction());
		}
	}
}
