/*
 * Editor action that clears the text area's selection through its SelectionManager.
 */
namespace ICSharpCode.TextEditor.Actions
{
	public class ClearAllSelections : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			textArea.SelectionManager.ClearSelection();
		}
	}
}
