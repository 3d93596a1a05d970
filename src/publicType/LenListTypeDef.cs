namespace publicType;

public class LenListTypeDef : ViewModelBase
{
	private byte _Len;

	/// <summary>
	/// New entries start enabled.
	/// </summary>
	private bool _Enable = true;

	/// <summary>
	/// Byte-typed, so Len stays within 0 to 255.
	/// </summary>
	public byte Len
	{
		get
		{
			return _Len;
		}
		set
		{
			this.MutateVerbose(ref _Len, value, RaisePropertyChanged());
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
			this.MutateVerbose(ref _Enable, value, RaisePropertyChanged());
		}
	}
}
