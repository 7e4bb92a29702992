/*
 * Deletes from the caret to the end of the caret's line, then repaints that line.
 */
using System.Windows.Forms;

using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor.Actions
{
	public class DeleteToLineEnd : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			int line = textArea.Caret.Line;
			LineSegment lineSegment = textArea.Document.GetLineSegment(line);
			// Example: a line at offset 100 with length 20 and the caret at 112 removes 8; a caret
			// at or past the end does nothing.
			int lengthToRemove = lineSegment.Offset + lineSegment.Length - textArea.Caret.Offset;
			if (lengthToRemove <= 0) {
				return;
			}
			// Read-only spans stay untouched.
			if (textArea.IsReadOnly(textArea.Caret.Offset, lengthToRemove)) {
				return;
			}
			textArea.Document.Remove (textArea.Caret.Offset, lengthToRemove);
			textArea.Document.RequestUpdate(new TextAreaUpdate(TextAreaUpdateType.SingleLine, new TextLocation(0, line)));
			textArea.Document.CommitUpdate();
		}
	}
}
