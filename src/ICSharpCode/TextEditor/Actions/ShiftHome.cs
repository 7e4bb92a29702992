/*
 * Runs the Home move, then extends the selection from the old caret position to the new one.
 */
namespace ICSharpCode.TextEditor.Actions
{
	public class ShiftHome : Home
	{
		public override void Execute(TextArea textArea)
		{
			TextLocation oldPos = textArea.Caret.Position;
			base.Execute(textArea);
			textArea.AutoClearSelection = false;
			textArea.SelectionManager.ExtendSelection(oldPos, textArea.Caret.Position);
		}
	}
}
