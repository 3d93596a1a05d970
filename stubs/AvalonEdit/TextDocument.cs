// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document (TextDocument, DocumentLine, UndoStack):
// the text behind a TextEditor, split into lines, with the undo settings the program sets.
using System;
using System.Collections.Generic;
using System.Text;

namespace ICSharpCode.AvalonEdit.Document
{
	/// <summary>The text of an editor, addressed by offset or by 1-based line number.</summary>
	public sealed class TextDocument
	{
		private readonly StringBuilder text = new StringBuilder();

		// Offset of the first character of each line; line 1 starts at 0.
		private readonly List<int> lineStarts = new List<int> { 0 };

		private readonly UndoStack undoStack = new UndoStack();

		/// <summary>Raised after each change: offset, removed length, inserted text.</summary>
		internal event Action<int, int, string> Changed;

		public UndoStack UndoStack
		{
			get { return undoStack; }
		}

		public int LineCount
		{
			get { return lineStarts.Count; }
		}

		internal int TextLength
		{
			get { return text.Length; }
		}

		internal string Text
		{
			get { return text.ToString(); }
			set { Replace(0, text.Length, value ?? ""); }
		}

		public string GetText(int offset, int length)
		{
			return text.ToString(offset, length);
		}

		internal void Insert(int offset, string insertText)
		{
			Replace(offset, 0, insertText);
		}

		internal void Replace(int offset, int length, string newText)
		{
			if (offset < 0 || length < 0 || offset + length > text.Length)
			{
				throw new ArgumentOutOfRangeException("offset");
			}
			text.Remove(offset, length);
			text.Insert(offset, newText);
			// Lines before the changed one keep their starts; the rest are found again from there.
			int line = FindLineIndex(offset);
			lineStarts.RemoveRange(line + 1, lineStarts.Count - line - 1);
			for (int i = lineStarts[line]; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
				if (c == '\r' || c == '\n')
				{
					lineStarts.Add(i + 1);
				}
			}
			Changed?.Invoke(offset, length, newText);
		}

		public DocumentLine GetLineByNumber(int number)
		{
			if (number < 1 || number > lineStarts.Count)
			{
				throw new ArgumentOutOfRangeException("number");
			}
			int start = lineStarts[number - 1];
			int end = (number < lineStarts.Count) ? lineStarts[number] : text.Length;
			// The line's length leaves out its line break (\r\n, \n or \r).
			if (end > start && text[end - 1] == '\n')
			{
				end--;
			}
			if (end > start && text[end - 1] == '\r' && number < lineStarts.Count)
			{
				end--;
			}
			return new DocumentLine(start, end - start);
		}

		private int FindLineIndex(int offset)
		{
			int index = lineStarts.BinarySearch(offset);
			if (index < 0)
			{
				index = ~index - 1;
			}
			// A change just after a \r may join it to a following \n, so its line is looked at again.
			return Math.Max(0, index - 1);
		}
	}

	/// <summary>One line of a TextDocument, without its line break.</summary>
	public sealed class DocumentLine
	{
		internal DocumentLine(int offset, int length)
		{
			Offset = offset;
			Length = length;
		}

		public int Offset { get; private set; }

		public int Length { get; private set; }
	}

	/// <summary>
	/// The undo settings of a document: how many edits its editor keeps for undo, and the request to
	/// drop them. The editor that shows the document keeps its edit history under these settings.
	/// </summary>
	public sealed class UndoStack
	{
		private int sizeLimit = int.MaxValue;

		internal event Action SizeLimitChanged;

		internal event Action Cleared;

		public int SizeLimit
		{
			get { return sizeLimit; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				sizeLimit = value;
				SizeLimitChanged?.Invoke();
			}
		}

		public void ClearAll()
		{
			Cleared?.Invoke();
		}
	}
}
