using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

public partial class ColorPickerControl:UserControl,INotifyPropertyChanged
{ 
	public delegate void ColorChangedHandler(object source,Color color);
	private object source;
	private Color originalColor=Colors.White;
	private Color selectedColor=Colors.White;
	private double hue;
	private double saturation=1;
	private double hsvValue=1;
	private double svWidth=256;
	private double hueWidth=20;
	private string preSetName=Module.eg<string>(814862309);
	private ObservableCollection<Color> preSetColor=new ObservableCollection<Color>(){Color.FromArgb(255,255,0,0),Color.FromArgb(255,0,255,128),Color.FromArgb(255,128,255,255),Color.FromArgb(255,255,128,0)};
	private System.Timers.Timer hsvTimer;
	private System.Timers.Timer alphaTimer;
	private bool isDraggingColor;
	private bool isDraggingAlpha;
	public event ColorChangedHandler ColorChanged;
	public event PropertyChangedEventHandler PropertyChanged;
	public object Source
	{
		get
		{
			return source;
		}
		set
		{
			source=value;
		}
	}
	protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName=null)
	{
		PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(propertyName));
	}
	public Color OriginalColor
	{
		get
		{
			return originalColor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			originalColor=value;
			RaisePropertyChanged(Module.ej<string>(-915414752));
			SelectedColor=value;
		}
	}
	public Color SelectedColor
	{
		get
		{
			return selectedColor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if(selectedColor==value)
			{
				return;
			}
			if((ColorR!=value.R||ColorG!=value.G||ColorB!=value.B)&&!isDraggingColor)
			{
				(double,double,double) hsv=RgbToHsv(value);
				Hue=hsv.Item1;
				Saturation=hsv.Item2;
				Value=hsv.Item3;
			}
			selectedColor=value;
			RaisePropertyChanged(Module.ei<string>(-1594075034));
			RaisePropertyChanged(Module.eh<string>(438636545));
			RaisePropertyChanged(Module.ei<string>(1619774558));
			RaisePropertyChanged(Module.eg<string>(1061167830));
			RaisePropertyChanged(Module.ei<string>(801560400));
			ColorChanged?.Invoke(this.Source,value);
		}
	}
	public byte ColorA
	{
		get
		{
			return selectedColor.A;
		}
	}
	public byte ColorR
	{
		get
		{
			return selectedColor.R;
		}
	}
	public byte ColorG
	{
		get
		{
			return selectedColor.G;
		}
	}
	public byte ColorB
	{
		get
		{
			return selectedColor.B;
		}
	}
	public double Hue
	{
		get
		{
			return hue;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			hue=value;
			RaisePropertyChanged(Module.ei<string>(-936816169));
			double thumbCentre=value%360/360*hueCanvas.Height;
			Canvas.SetTop(hueThumb,thumbCentre-hueThumb.Height/2);
		}
	}
	public double Saturation
	{
		get
		{
			return saturation;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			double thumbCentre=0;
			saturation=value;
			RaisePropertyChanged(Module.eg<string>(-1176696994));
			thumbCentre=value*svCanvas.Width;
			Canvas.SetLeft(svThumb,thumbCentre-svThumb.Width/2);
		}
	}
	public double Value
	{
		get
		{
			return hsvValue;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			hsvValue=value;
			RaisePropertyChanged(Module.ek<string>(251953334));
			double thumbCentre=(1-value)*svCanvas.Height;
			Canvas.SetTop(svThumb,thumbCentre-svThumb.Height/2);
		}
	}
	public double SVWidth
	{
		get
		{
			return svWidth;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if(svWidth==value)
			{
				return;
			}
			svWidth=value;
			RaisePropertyChanged(Module.eg<string>(-1722157481));
			svCanvas.Width=value;
			svCanvas.Height=value;
			hueCanvas.Height=value;
		}
	}
	public double HueWidth
	{
		get
		{
			return hueWidth;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if(hueWidth==value)
			{
				return;
			}
			hueWidth=value;
			RaisePropertyChanged(Module.ej<string>(-1264223438));
			hueCanvas.Width=value;
		}
	}
	public string PreSetName
	{
		get
		{
			return preSetName;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if(preSetName==value)
			{
				return;
			}
			preSetName=value;
			RaisePropertyChanged(Module.ei<string>(-1623578554));
		}
	}
	public ObservableCollection<Color> PreSetColor
	{
		get
		{
			return preSetColor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if(preSetColor==value)
			{
				return;
			}
			preSetColor=value;
			RaisePropertyChanged(Module.ej<string>(1153388105));
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public ColorPickerControl()
	{ 
		this.InitializeComponent();
		this.alphaSlider.ApplyTemplate();
		(this.alphaSlider.Template.FindName(Module.ek<string>(-874861118),this.alphaSlider) as Track).Thumb.MouseEnter+=OnSliderThumbMouseEnter;
		hsvTimer=new System.Timers.Timer(40);
		hsvTimer.AutoReset=false;
		hsvTimer.Elapsed+=OnHsvTimerElapsed;
		alphaTimer=new System.Timers.Timer(40);
		alphaTimer.AutoReset=false;
		alphaTimer.Elapsed+=OnAlphaTimerElapsed;
		// After the timers: alphaSlider.Value is bound to ColorA, so this raises ValueChanged, which starts alphaTimer.
		this.DataContext=this;
		this.Loaded+=(sender,e)=>{};
	}
	private void OnHsvTimerElapsed(object sender,EventArgs e)
	{
		this.Dispatcher.Invoke(ApplyHsv);
	}
	private void OnAlphaTimerElapsed(object sender,EventArgs e)
	{
		this.Dispatcher.Invoke(ApplyAlpha);
	}
	private void OnSvThumbDragDelta(object sender,DragDeltaEventArgs e)
	{
		isDraggingColor=true;
		double left=Canvas.GetLeft(svThumb)+e.HorizontalChange;
		double top=Canvas.GetTop(svThumb)+e.VerticalChange;
		left=Math.Max(-svThumb.Width/2,Math.Min(left,svCanvas.Width-svThumb.Width/2));
		top=Math.Max(-svThumb.Height/2,Math.Min(top,svCanvas.Height-svThumb.Height/2));
		Canvas.SetLeft(svThumb,left);
		Canvas.SetTop(svThumb,top);
		hsvTimer.Start();
	}
	private void OnSvCanvasMouseLeftButtonDown(object sender,MouseButtonEventArgs e)
	{
		isDraggingColor=true;
		Canvas canvas=sender as Canvas;
		if(canvas==null)
		{
			return;
		}
		Point point=e.GetPosition(canvas);
		double left=point.X-svThumb.Width/2;
		double top=point.Y-svThumb.Height/2;
		Canvas.SetLeft(svThumb,left);
		Canvas.SetTop(svThumb,top);
		hsvTimer.Start();
	}
	private void OnSvThumbMouseEnter(object sender,MouseEventArgs e)
	{
		if(e.LeftButton==MouseButtonState.Pressed)
		{
			MouseButtonEventArgs args=new MouseButtonEventArgs(e.MouseDevice,e.Timestamp,MouseButton.Left);
			args.RoutedEvent=UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(args);
		}
	}
	private void OnThumbDragCompleted(object sender,DragCompletedEventArgs e)
	{
		isDraggingColor=false;
	}
	private void OnHueThumbDragDelta(object sender,DragDeltaEventArgs e)
	{
		double top=0;
		isDraggingColor=true;
		top=Canvas.GetTop(hueThumb)+e.VerticalChange;
		top=Math.Max(-hueThumb.Height/2,Math.Min(top,hueCanvas.Height-hueThumb.Height/2));
		Canvas.SetTop(hueThumb,top);
		hsvTimer.Start();
	}
	private void OnHueCanvasMouseLeftButtonDown(object sender,MouseButtonEventArgs e)
	{
		isDraggingColor=true;
		Canvas canvas=sender as Canvas;
		if(canvas==null)
		{
			return;
		}
		Point point=e.GetPosition(canvas);
		double top=point.Y-hueThumb.Height/2;
		Canvas.SetTop(hueThumb,top);
		hsvTimer.Start();
	}
	private void OnHueThumbMouseEnter(object sender,MouseEventArgs e)
	{
		if(e.LeftButton==MouseButtonState.Pressed)
		{
			MouseButtonEventArgs args=new MouseButtonEventArgs(e.MouseDevice,e.Timestamp,MouseButton.Left);
			args.RoutedEvent=UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(args);
		}
	}
	private void OnAlphaSliderDragStarted(object sender,DragStartedEventArgs e)
	{
		isDraggingAlpha=true;
	}
	private void OnAlphaSliderDragCompleted(object sender,DragCompletedEventArgs e)
	{
		isDraggingAlpha=false;
	}
	private void OnAlphaSliderValueChanged(object sender,RoutedPropertyChangedEventArgs<double> e)
	{
		alphaTimer.Start();
	}
	private void UpdateColorFromHsv()
	{
		double hueY=Canvas.GetTop(hueThumb)+hueThumb.Height/2;
		double svX=Canvas.GetLeft(svThumb)+svThumb.Width/2;
		double svY=Canvas.GetTop(svThumb)+svThumb.Height/2;
		double hueAngle=360*hueY/hueCanvas.Height;
		double sat=svX/svCanvas.Width;
		double brightness=1-svY/svCanvas.Height;
		hueAngle%=360;
		if(hueAngle<0)
		{
			hueAngle+=360;
		}
		double chroma=brightness*sat;
		double x=chroma*(1-Math.Abs(hueAngle/60%2-1));
		double m=brightness-chroma;
		double red=0;
		double green=0;
		double blue=0;
		if(hueAngle<60)
		{
			red=chroma;
			green=x;
		}
		else if(hueAngle<120)
		{
			red=x;
			green=chroma;
		}
		else if(hueAngle<180)
		{
			green=chroma;
			blue=x;
		}
		else if(hueAngle<240)
		{
			green=x;
			blue=chroma;
		}
		else if(hueAngle<300)
		{
			red=x;
			blue=chroma;
		}
		else
		{
			red=chroma;
			blue=x;
		}
		// SelectedColor leaves Hue, Saturation and Value alone while dragging, so the thumbs' values are stored here.
		hue=hueAngle;
		saturation=sat;
		hsvValue=brightness;
		RaisePropertyChanged(Module.ei<string>(-936816169));
		RaisePropertyChanged(Module.eg<string>(-1176696994));
		RaisePropertyChanged(Module.ek<string>(251953334));
		SelectedColor=Color.FromArgb(SelectedColor.A,(byte)((red+m)*255),(byte)((green+m)*255),(byte)((blue+m)*255));
	}
	private void UpdateAlphaFromSlider()
	{
		int alpha=(int)this.alphaSlider.Value;
		if(alpha<0)
		{
			alpha=0;
		}
		if(alpha>255)
		{
			alpha=255;
		}
		Color color=SelectedColor;
		SelectedColor=Color.FromArgb((byte)alpha,color.R,color.G,color.B);
	}
	private (double,double,double) RgbToHsv(Color color)
	{
		double red=color.R/255d;
		double green=color.G/255d;
		double blue=color.B/255d;
		double max=Math.Max(red,Math.Max(green,blue));
		double min=Math.Min(red,Math.Min(green,blue));
		double delta=max-min;
		double hueAngle=0;
		if(delta!=0)
		{
			if(max==red)
			{
				hueAngle=(green-blue)/delta%6;
			}
			else if(max==green)
			{
				hueAngle=(blue-red)/delta+2;
			}
			else
			{
				hueAngle=(red-green)/delta+4;
			}
		}
		hueAngle*=60;
		if(hueAngle<0)
		{
			hueAngle+=360;
		}
		double sat=(max==0)?0:(delta/max);
		return (hueAngle,sat,max);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnChannelTextBoxLostFocus(object sender,RoutedEventArgs e)
	{
		TextBox textBox=sender as TextBox;
		if(textBox==null)
		{
			return;
		}
		int channel=0;
		try
		{
			channel=Convert.ToInt32(textBox.Text);
			if(channel<0)
			{
				channel=0;
			}
			if(channel>255)
			{
				channel=255;
			}
		}
		catch
		{
			return;
		}
		string tag=textBox.Tag as string;
		Color color=SelectedColor;
		if(tag==Module.ej<string>(-1613032124))
		{
			SelectedColor=Color.FromArgb(color.A,(byte)channel,color.G,color.B);
		}
		else if(tag==Module.ei<string>(-966319689))
		{
			SelectedColor=Color.FromArgb(color.A,color.R,(byte)channel,color.B);
		}
		else if(tag==Module.eg<string>(-92122882))
		{
			SelectedColor=Color.FromArgb(color.A,color.R,color.G,(byte)channel);
		}
		else if(tag==Module.ek<string>(-1509031848))
		{
			SelectedColor=Color.FromArgb((byte)channel,color.R,color.G,color.B);
		}
	}
	private void OnPresetSwatchMouseLeftButtonDown(object sender,MouseButtonEventArgs e)
	{
		Border border=sender as Border;
		if(border==null)
		{
			return;
		}
		try
		{
			Color color=(Color)border.DataContext;
			SelectedColor=color;
		}
		catch
		{
		}
	}
	private void OnOriginalSwatchMouseLeftButtonDown(object sender,MouseButtonEventArgs e)
	{
		SelectedColor=OriginalColor;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnNumericPreviewTextInput(object sender,TextCompositionEventArgs e)
	{
		if(new Regex(Module.eh<string>(-1457037765)).IsMatch(e.Text))
		{
			e.Handled=true;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnNumericPreviewExecuted(object sender,ExecutedRoutedEventArgs e)
	{
		if(e.Command==ApplicationCommands.Paste)
		{
			string text=Clipboard.GetText();
			if(new Regex(Module.ek<string>(110426326)).IsMatch(text))
			{
				e.Handled=true;
			}
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnHexPreviewTextInput(object sender,TextCompositionEventArgs e)
	{
		if(new Regex(Module.ei<string>(-1915985620)).IsMatch(e.Text))
		{
			e.Handled=true;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnHexPreviewExecuted(object sender,ExecutedRoutedEventArgs e)
	{
		if(e.Command==ApplicationCommands.Paste)
		{
			string text=Clipboard.GetText();
			if(new Regex(Module.ek<string>(-135895535)).IsMatch(text))
			{
				e.Handled=true;
			}
		}
	}
	private void OnTextBoxPreviewKeyDown(object sender,KeyEventArgs e)
	{
		if(e.Key==Key.Return)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender),null);
			Keyboard.ClearFocus();
		}
		else if(e.Key==Key.Space)
		{
			e.Handled=true;
		}
	}
	private void OnControlMouseDown(object sender,MouseButtonEventArgs e)
	{
		TextBox textBox=Keyboard.FocusedElement as TextBox;
		if(textBox==null)
		{
			return;
		}
		FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox),null);
		Keyboard.ClearFocus();
	}
	private void OnSliderThumbMouseEnter(object sender,MouseEventArgs e)
	{
		if(e.LeftButton==MouseButtonState.Pressed)
		{
			MouseButtonEventArgs args=new MouseButtonEventArgs(e.MouseDevice,e.Timestamp,MouseButton.Left);
			args.RoutedEvent=UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(args);
			alphaSlider.Focus();
		}
	}
	private void ApplyHsv()
	{
		UpdateColorFromHsv();
	}
	private void ApplyAlpha()
	{
		UpdateAlphaFromSlider();
	}
}
