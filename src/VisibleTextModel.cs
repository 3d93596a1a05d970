/*
 * Holds one byte's display state: Show for a nonzero byte and Text for its label, with TextShow
 * following whether Text is non-empty.
 */
using System.Runtime.CompilerServices;

public class VisibleTextModel : ObservableObject
{
	private bool show;
	private bool textShow;
	public bool Show
	{
		get
		{
			return this.show;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty<bool>(this, ref this.show, value, this.CreatePropertyChangedAction(), "Show");
		}
	}
	public string Text
	{
		get
		{
			return this.text;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty<string>(this, ref this.text, value, this.CreatePropertyChangedAction(), "Text");
			// Recomputed on every Text assignment, so null or an empty label hides the text.
			this.TextShow = !string.IsNullOrEmpty(value);
		}
	}
	public bool TextShow
	{
		get
		{
			return this.textShow;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			NotifyPropertyExtensions.SetProperty<bool>(this, ref this.textShow, value, this.CreatePropertyChangedAction(), "TextShow");
		}
	}
	/// <summary>
	/// Starts empty, so TextShow stays false until Text is set.
	/// </summary>
	private string text = "";
}
