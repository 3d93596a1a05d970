// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.TextEditor: an editor control over a
// TextDocument. The text is shown and edited in a plain TextBox; a syntax highlighting definition is
// kept but the text shows without colours.
using System;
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

		private readonly TextBox view = new TextBox();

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
			AddVisualChild(view);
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

		private void OnDocumentChanged(int offset, int removedLength, string insertedText)
		{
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
			return view;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			view.Measure(constraint);
			return view.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			view.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}
	}
}
