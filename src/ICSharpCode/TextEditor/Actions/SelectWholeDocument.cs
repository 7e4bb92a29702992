/*
 * Selects from (0,0) to the position of the document's last offset and moves the caret to
 * NextValidPosition of the last line.
 */
namespace ICSharpCode.TextEditor.Actions
{
	public class SelectWholeDocument : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			textArea.AutoClearSelection = false;
			TextLocation min = new TextLocation(0, 0);
			TextLocation max = textArea.Document.OffsetToPosition(textArea.Document.TextLength);
			// Does nothing when the first selection already spans the whole document.
			if (textArea.SelectionManager.HasSomethingSelected) {
				if (textArea.SelectionManager.SelectionCollection[0].StartPosition == min &&
				    textArea.SelectionManager.SelectionCollection[0].EndPosition == max) {
					return;
				}
			}
			textArea.Caret.Position = textArea.SelectionManager.NextValidPosition(max.Y);
			textArea.SelectionManager.ExtendSelection(min, max);
			textArea.SetDesiredColumn();
		}
	}
}
