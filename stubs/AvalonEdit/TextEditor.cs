// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.TextEditor: an editor control over a
// TextDocument. The text is shown and edited in a plain TextBox, with a column of line numbers beside
// it while ShowLineNumbers is set; a syntax highlighting definition is kept but the text shows without
// colours.
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
	public class TextEditor : Control
	{
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(TextEditor), new PropertyMetadata(false));

		public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register("ShowLineNumbers", typeof(bool), typeof(TextEditor), new PropertyMetadata(false, (d, e) => ((TextEditor)d).NumberLines()));

		private readonly TextBox view = new TextBox();

		// The line numbers, in a column left of the view that scrolls with it.
		private readonly TextBlock lineNumbers = new TextBlock();

		private readonly ScrollViewer lineNumberColumn = new ScrollViewer();

		private readonly DockPanel root = new DockPanel();

		// Number of lines that lineNumbers counts.
		private int numberedLines;

		private TextDocument document;

		// Set while a change is carried from the document to the view or back, so it is not carried
		// again.
		private bool syncing;

		public TextEditor()
		{
			view.AcceptsReturn = true;
			view.AcceptsTab = true;
			view.BorderThickness = new Thickness(0);
			// The TextBox shows the editor's own font, colours and settings.
			DependencyProperty[] own = { FontFamilyProperty, FontSizeProperty, ForegroundProperty, BackgroundProperty, IsReadOnlyProperty };
			DependencyProperty[] shown = { FontFamilyProperty, FontSizeProperty, ForegroundProperty, BackgroundProperty, TextBox.IsReadOnlyProperty };
			for (int i = 0; i < own.Length; i++)
			{
				view.SetBinding(shown[i], new Binding(own[i].Name) { Source = this });
			}
			view.TextChanged += OnViewTextChanged;
			view.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((sender, e) => lineNumberColumn.ScrollToVerticalOffset(e.VerticalOffset)));
			lineNumbers.SetBinding(TextBlock.FontFamilyProperty, new Binding("FontFamily") { Source = this });
			lineNumbers.SetBinding(TextBlock.FontSizeProperty, new Binding("FontSize") { Source = this });
			lineNumbers.Foreground = Brushes.Gray;
			lineNumbers.Margin = new Thickness(2, 0, 6, 0);
			lineNumberColumn.Content = lineNumbers;
			lineNumberColumn.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
			lineNumberColumn.SetBinding(VisibilityProperty, new Binding("ShowLineNumbers") { Source = this, Converter = new BooleanToVisibilityConverter() });
			DockPanel.SetDock(lineNumberColumn, Dock.Left);
			root.Children.Add(lineNumberColumn);
			root.Children.Add(view);
			AddVisualChild(root);
			document = new TextDocument();
			document.Changed += OnDocumentChanged;
			document.UndoStack.SizeLimitChanged += ApplyUndoLimit;
			document.UndoStack.Cleared += ClearViewUndo;
		}

		public TextDocument Document
		{
			get { return document; }
		}

		public IHighlightingDefinition SyntaxHighlighting { get; set; }

		public bool ShowLineNumbers
		{
			get { return (bool)GetValue(ShowLineNumbersProperty); }
			set { SetValue(ShowLineNumbersProperty, value); }
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		/// <summary>Height of the whole text as laid out, in device-independent pixels.</summary>
		public double ExtentHeight
		{
			get { return view.ExtentHeight; }
		}

		public void AppendText(string textData)
		{
			document.Insert(document.TextLength, textData);
		}

		public void Clear()
		{
			document.Text = "";
		}

		public void ScrollToEnd()
		{
			view.ScrollToEnd();
		}

		private void NumberLines()
		{
			if (!ShowLineNumbers || numberedLines == document.LineCount)
			{
				return;
			}
			numberedLines = document.LineCount;
			StringBuilder numbers = new StringBuilder("1");
			for (int i = 2; i <= numberedLines; i++)
			{
				numbers.Append('\n').Append(i);
			}
			lineNumbers.Text = numbers.ToString();
		}

		private void OnDocumentChanged(int offset, int removedLength, string insertedText)
		{
			NumberLines();
			if (syncing)
			{
				return;
			}
			syncing = true;
			if (removedLength == 0 && offset + insertedText.Length == document.TextLength)
			{
				view.AppendText(insertedText);
			}
			else
			{
				view.Text = document.Text;
			}
			syncing = false;
		}

		private void OnViewTextChanged(object sender, TextChangedEventArgs e)
		{
			if (syncing)
			{
				return;
			}
			syncing = true;
			document.Text = view.Text;
			syncing = false;
		}

		private void ApplyUndoLimit()
		{
			int limit = document.UndoStack.SizeLimit;
			view.UndoLimit = (limit == int.MaxValue) ? -1 : limit;
		}

		private void ClearViewUndo()
		{
			// Turning undo off and on again drops the TextBox's edit history.
			view.IsUndoEnabled = false;
			view.IsUndoEnabled = true;
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Visual GetVisualChild(int index)
		{
			if (index != 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return root;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			root.Measure(constraint);
			return root.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			root.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}
	}
}
