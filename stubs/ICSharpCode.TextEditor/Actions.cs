// Stand-in for the editor core that the project's ICSharpCode.TextEditor fork extends (not served
// by any registry): the edit action base and the plain caret moves that the fork's Shift actions
// extend.
using System;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor.Actions
{
	public abstract class AbstractEditAction
	{
		public abstract void Execute(TextArea textArea);
	}

	public class CaretLeft : AbstractEditAction
	{
		/// <summary>
		/// This stub moves one character at a time and knows no folding; the library's CaretLeft
		/// instead jumps to the start of a folded region that ends at the caret.
		/// </summary>
		public override void Execute(TextArea textArea)
		{
			TextLocation position = textArea.Caret.Position;
			if (position.X > 0) {
				textArea.Caret.Position = new TextLocation(position.X - 1, position.Y);
			} else if (position.Y > 0) {
				textArea.Caret.Position = new TextLocation(textArea.Document.GetLineSegment(position.Y - 1).Length, position.Y - 1);
			}
			textArea.SetDesiredColumn();
		}
	}

	public class CaretRight : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			TextLocation position = textArea.Caret.Position;
			if (position.X < textArea.Document.GetLineSegment(position.Y).Length) {
				textArea.Caret.Position = new TextLocation(position.X + 1, position.Y);
			} else if (position.Y < textArea.Document.TotalNumberOfLines - 1) {
				textArea.Caret.Position = new TextLocation(0, position.Y + 1);
			}
			textArea.SetDesiredColumn();
		}
	}

	public class CaretUp : AbstractEditAction
	{
		protected virtual int Lines(TextArea textArea)
		{
			return 1;
		}

		public override void Execute(TextArea textArea)
		{
			int line = Math.Max(0, textArea.Caret.Line - Lines(textArea));
			textArea.Caret.Position = new TextLocation(textArea.DesiredColumn, line);
		}
	}

	public class CaretDown : AbstractEditAction
	{
		protected virtual int Lines(TextArea textArea)
		{
			return 1;
		}

		public override void Execute(TextArea textArea)
		{
			int line = Math.Min(textArea.Document.TotalNumberOfLines - 1, textArea.Caret.Line + Lines(textArea));
			textArea.Caret.Position = new TextLocation(textArea.DesiredColumn, line);
		}
	}

	public class MovePageUp : CaretUp
	{
		protected override int Lines(TextArea textArea)
		{
			return textArea.VisibleLineCount;
		}
	}

	public class MovePageDown : CaretDown
	{
		protected override int Lines(TextArea textArea)
		{
			return textArea.VisibleLineCount;
		}
	}

	public class Home : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			textArea.Caret.Position = new TextLocation(0, textArea.Caret.Line);
			textArea.SetDesiredColumn();
		}
	}

	public class End : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			int line = textArea.Caret.Line;
			textArea.Caret.Position = new TextLocation(textArea.Document.GetLineSegment(line).Length, line);
			textArea.SetDesiredColumn();
		}
	}

	public class MoveToStart : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			textArea.Caret.Position = new TextLocation(0, 0);
			textArea.SetDesiredColumn();
		}
	}

	public class MoveToEnd : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			textArea.Caret.Position = textArea.Document.OffsetToPosition(textArea.Document.TextLength);
			textArea.SetDesiredColumn();
		}
	}

	/// <summary>
	/// Skips the blanks before the caret, then the word (or the run of other signs) before them.
	/// </summary>
	public class WordLeft : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			string text = textArea.Text;
			int offset = textArea.Caret.Offset;
			while (offset > 0 && char.IsWhiteSpace(text[offset - 1])) {
				offset--;
			}
			if (offset > 0) {
				bool word = char.IsLetterOrDigit(text[offset - 1]) || text[offset - 1] == '_';
				while (offset > 0 && !char.IsWhiteSpace(text[offset - 1]) && (char.IsLetterOrDigit(text[offset - 1]) || text[offset - 1] == '_') == word) {
					offset--;
				}
			}
			textArea.Caret.Position = textArea.Document.OffsetToPosition(offset);
			textArea.SetDesiredColumn();
		}
	}

	/// <summary>
	/// Skips the word (or the run of other signs) at the caret, then the blanks after it.
	/// </summary>
	public class WordRight : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			string text = textArea.Text;
			int offset = textArea.Caret.Offset;
			if (offset < text.Length && !char.IsWhiteSpace(text[offset])) {
				bool word = char.IsLetterOrDigit(text[offset]) || text[offset] == '_';
				while (offset < text.Length && !char.IsWhiteSpace(text[offset]) && (char.IsLetterOrDigit(text[offset]) || text[offset] == '_') == word) {
					offset++;
				}
			}
			while (offset < text.Length && char.IsWhiteSpace(text[offset])) {
				offset++;
			}
			textArea.Caret.Position = textArea.Document.OffsetToPosition(offset);
			textArea.SetDesiredColumn();
		}
	}
}
