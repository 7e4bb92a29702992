// Stand-in for the editor core that the project's ICSharpCode.TextEditor fork extends (not served
// by any registry): the document model. It reads and writes the text of the TextBox-based text
// area; lines end in "\n" (a "\r" before it is not part of the line).
using System;

namespace ICSharpCode.TextEditor.Document
{
	public enum BracketMatchingStyle { Before, After }

	public class TextEditorProperties
	{
		public BracketMatchingStyle BracketMatchingStyle = BracketMatchingStyle.After;
	}

	public class LineSegment
	{
		public int Offset;
		public int Length;
	}

	public class TextDocument
	{
		readonly TextArea textArea;
		public TextEditorProperties TextEditorProperties = new TextEditorProperties();

		public TextDocument(TextArea textArea)
		{
			this.textArea = textArea;
		}

		public string TextContent
		{
			get { return textArea.Text; }
		}

		public int TextLength
		{
			get { return textArea.Text.Length; }
		}

		public int TotalNumberOfLines
		{
			// Lines are split on '\n' alone here, so a lone '\r' stays inside its line; the
			// library's line manager also ends a line at a lone '\r'.
			get { return TextContent.Split('\n').Length; }
		}

		public LineSegment GetLineSegment(int line)
		{
			string text = TextContent;
			int offset = 0;
			for (int i = 0; i < line; i++) {
				int next = text.IndexOf('\n', offset);
				if (next < 0) {
					break;
				}
				offset = next + 1;
			}
			int end = text.IndexOf('\n', offset);
			if (end < 0) {
				end = text.Length;
			} else if (end > offset && text[end - 1] == '\r') {
				end--;
			}
			return new LineSegment { Offset = offset, Length = end - offset };
		}

		public TextLocation OffsetToPosition(int offset)
		{
			string text = TextContent;
			offset = Math.Max(0, Math.Min(offset, text.Length));
			int line = 0;
			int lineStart = 0;
			for (int i = 0; i < offset; i++) {
				if (text[i] == '\n') {
					line++;
					lineStart = i + 1;
				}
			}
			return new TextLocation(offset - lineStart, line);
		}

		public int PositionToOffset(TextLocation position)
		{
			int line = Math.Max(0, Math.Min(position.Y, TotalNumberOfLines - 1));
			LineSegment segment = GetLineSegment(line);
			return segment.Offset + Math.Max(0, Math.Min(position.X, segment.Length));
		}

		public void Insert(int offset, string text)
		{
			textArea.Text = TextContent.Insert(offset, text);
		}

		public void Remove(int offset, int length)
		{
			textArea.Text = TextContent.Remove(offset, length);
		}

		public void Replace(int offset, int length, string text)
		{
			textArea.Text = TextContent.Remove(offset, length).Insert(offset, text);
		}

		TextAreaUpdate pendingUpdate;

		public void RequestUpdate(TextAreaUpdate update)
		{
			pendingUpdate = update;
		}

		public void CommitUpdate()
		{
			if (pendingUpdate != null) {
				textArea.Invalidate();
				pendingUpdate = null;
			}
		}
	}
}
