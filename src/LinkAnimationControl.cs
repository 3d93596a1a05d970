/*
 * Scrolls a text label leftward across a canvas strip like a ticker, and can turn it into a
 * clickable hyperlink that opens its URL through the shell. PlayLabelAnimation measures the text,
 * resets the label to the left edge and builds one storyboard. The storyboard holds a first slide
 * out from position zero, repeatCount further passes entering from the right edge, a fade-in of
 * the background gradient and opacity, and a fade-out after the last pass. All timings scale with
 * pixel widths times speed, so speed acts as milliseconds per pixel.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

public partial class LinkAnimationControl : UserControl
{
	public LinkAnimationControl()
	{
		InitializeComponent();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void PlayLabelAnimation(string text, uint showDelay, uint speed, uint repeatCount, bool asHyperlink, string url)
	{
		// Empty text returns before anything changes; null passes this check.
		if (text == "")
		{
			return;
		}
		this.pageLabel.Content = text;
		double textWidth = this.MeasureWidth(this.pageLabel.Content.ToString(), this.pageLabel.FontSize, this.pageLabel.FontFamily.ToString());
		double stripWidth = this.labelCanvas.ActualWidth;
		// Passing null removes any running Canvas.Left animation, so the SetLeft below takes
		// effect and a new call restarts from the left edge.
		this.pageLabel.BeginAnimation(Canvas.LeftProperty, null);
		Canvas.SetLeft(this.pageLabel, 0.0);
		if (asHyperlink)
		{
			Hyperlink hyperlink = new Hyperlink(new Run(this.pageLabel.Content.ToString()));
			hyperlink.Foreground = this.pageLabel.Foreground;
			// An invalid or relative url makes the Uri constructor throw; the catch leaves the
			// label showing plain text.
			try
			{
				hyperlink.NavigateUri = new Uri(url);
				hyperlink.RequestNavigate += delegate(object sender, RequestNavigateEventArgs e)
				{
					Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
					e.Handled = true;
				};
				hyperlink.MouseEnter += this.OnHyperlinkMouseEnter;
				hyperlink.MouseLeave += this.OnHyperlinkMouseLeave;
				this.pageLabel.Content = hyperlink;
			}
			catch (Exception)
			{
			}
		}
		Storyboard storyboard = new Storyboard();
		DoubleAnimation animation = new DoubleAnimation();
		animation.From = 0.0;
		animation.To = -textWidth;
		animation.BeginTime = TimeSpan.FromMilliseconds((double)showDelay);
		// With a 200 px text and speed 10, the first slide from 0 to -200 takes 2000 ms.
		animation.Duration = TimeSpan.FromMilliseconds(textWidth * speed);
		Storyboard.SetTarget(animation, this.pageLabel);
		Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
		storyboard.Children.Add(animation);
		int pass = 0;
		while (pass < repeatCount)
		{
			animation = new DoubleAnimation();
			animation.From = stripWidth;
			animation.To = -textWidth;
			// Each pass waits for the first slide and all earlier passes; with delay 500, text
			// 200, strip 300 and speed 10, pass 0 starts at 2500 ms and pass 1 at 7500 ms.
			animation.BeginTime = TimeSpan.FromMilliseconds(showDelay + textWidth * speed + ((pass == 0) ? 0.0 : ((textWidth + stripWidth) * speed * pass)));
			animation.Duration = TimeSpan.FromMilliseconds((textWidth + stripWidth) * speed);
			Storyboard.SetTarget(animation, this.pageLabel);
			Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
			storyboard.Children.Add(animation);
			pass++;
		}
		this.gradientStopEnd.Offset = 0.43;
		this.gradientStopMiddle.Offset = 0.08;
		// These fill the (0), (1) and (2) placeholders of the paths below, reaching the gradient
		// stops at index 2 and 1 of canvasRoot's background.
		object[] pathProperties = new DependencyProperty[]
		{
			Panel.BackgroundProperty,
			GradientBrush.GradientStopsProperty,
			GradientStop.OffsetProperty
		};
		animation = new DoubleAnimation();
		animation.From = 0.43;
		animation.To = 1.0;
		animation.BeginTime = TimeSpan.FromMilliseconds(0.0);
		// Integer division, so 500 gives 62 ms and any delay under 8 gives zero duration.
		animation.Duration = TimeSpan.FromMilliseconds((double)(showDelay / 8U));
		Storyboard.SetTarget(animation, this.canvasRoot);
		Storyboard.SetTargetProperty(animation, new PropertyPath("(0).(1)[2].(2)", pathProperties));
		storyboard.Children.Add(animation);
		animation = new DoubleAnimation();
		animation.From = 0.08;
		animation.To = 0.5;
		animation.BeginTime = TimeSpan.FromMilliseconds(0.0);
		animation.Duration = TimeSpan.FromMilliseconds((double)(showDelay / 8U));
		Storyboard.SetTarget(animation, this.canvasRoot);
		Storyboard.SetTargetProperty(animation, new PropertyPath("(0).(1)[1].(2)", pathProperties));
		storyboard.Children.Add(animation);
		animation = new DoubleAnimation();
		animation.From = 0.5;
		animation.To = 1.0;
		animation.BeginTime = TimeSpan.FromMilliseconds(0.0);
		animation.Duration = TimeSpan.FromMilliseconds((double)(showDelay / 8U));
		Storyboard.SetTarget(animation, this.canvasRoot);
		Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
		storyboard.Children.Add(animation);
		animation = new DoubleAnimation();
		animation.From = 1.0;
		animation.To = 0.0;
		// Fade-out begins 300 ms after the last pass ends; the example above with repeatCount 2
		// gives 12800 ms.
		animation.BeginTime = TimeSpan.FromMilliseconds(300.0 + showDelay + textWidth * speed + repeatCount * (textWidth + stripWidth) * speed);
		animation.Duration = TimeSpan.FromMilliseconds(100.0);
		Storyboard.SetTarget(animation, this.canvasRoot);
		Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
		storyboard.Children.Add(animation);
		storyboard.Begin();
	}

	private double MeasureWidth(string text, double fontSize, string fontFamily)
	{
		// Trailing spaces count, so the slide distance covers them too.
		return new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(fontFamily), fontSize, Brushes.Black).WidthIncludingTrailingWhitespace;
	}

	/// <summary>
	/// Both hover handlers set the link color back to the label's, so hovering leaves the color
	/// unchanged.
	/// </summary>
	private void OnHyperlinkMouseEnter(object sender, MouseEventArgs e)
	{
		((Hyperlink)e.OriginalSource).Foreground = this.pageLabel.Foreground;
	}

	private void OnHyperlinkMouseLeave(object sender, MouseEventArgs e)
	{
		((Hyperlink)e.OriginalSource).Foreground = this.pageLabel.Foreground;
	}
}
