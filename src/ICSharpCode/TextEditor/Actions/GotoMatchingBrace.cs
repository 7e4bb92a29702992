/*
 * Jumps the caret to the partner of the bracket reported by FindMatchingBracketHighlight.
 */
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor.Actions
{
	public class GotoMatchingBrace : AbstractEditAction
	{
		public override void Execute(TextArea textArea)
		{
			BracketHighlight bracketHighlight = textArea.FindMatchingBracketHighlight();
			if (bracketHighlight == null) {
				return;
			}

			// X+1 is the column just after each brace.
			TextLocation closeBrace = new TextLocation(bracketHighlight.CloseBrace.X + 1, bracketHighlight.CloseBrace.Y);
			TextLocation openBrace = new TextLocation(bracketHighlight.OpenBrace.X + 1, bracketHighlight.OpenBrace.Y);

			// A caret just after the closing brace jumps to the opening brace, otherwise to the
			// closing one; BracketMatchingStyle.After lands after the brace, other styles on it.
			if (closeBrace == textArea.Caret.Position) {
				if (textArea.Document.TextEditorProperties.BracketMatchingStyle == BracketMatchingStyle.After) {
					textArea.Caret.Position = openBrace;
				} else {
					textArea.Caret.Position = new TextLocation(openBrace.X - 1, openBrace.Y);
				}
			} else {
				if (textArea.Document.TextEditorProperties.BracketMatchingStyle == BracketMatchingStyle.After) {
					textArea.Caret.Position = closeBrace;
				} else {
					textArea.Caret.Position = new TextLocation(closeBrace.X - 1, closeBrace.Y);
				}
			}
			textArea.SetDesiredColumn();
		}
	}
}
