using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

/// <summary>
/// Shows the advert images added with AddSlide one after another; a click opens the current image's
/// link.
/// </summary>
public class SlideshowControl : Image
{
    private readonly List<KeyValuePair<string, string>> slides = new List<KeyValuePair<string, string>>();
    private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
    private int current;

    public SlideshowControl()
    {
        timer.Tick += (sender, e) => ShowSlide(current + 1);
        MouseLeftButtonUp += OnSlideClick;
    }

    /// <summary>
    /// Adds an image (a path or URI) and the link it opens.
    /// </summary>
    public void AddSlide(string image, string link)
    {
        slides.Add(new KeyValuePair<string, string>(image, link));
    }

    /// <summary>
    /// Starts the show; false when no image was added.
    /// </summary>
    public bool Start()
    {
        if (slides.Count == 0)
        {
            return false;
        }
        ShowSlide(0);
        timer.Start();
        return true;
    }

    private void ShowSlide(int index)
    {
        current = index % slides.Count;
        Source = new BitmapImage(new Uri(slides[current].Key, UriKind.RelativeOrAbsolute));
    }

    private void OnSlideClick(object sender, MouseButtonEventArgs e)
    {
        if (slides.Count != 0 && slides[current].Value != "")
        {
            try
            {
                MainWindow.StartProcess(slides[current].Value);
            }
            catch
            {
            }
        }
    }
}
