// Stand-in for the editor core that the project's ICSharpCode.TextEditor fork extends (not served
// by any registry): the text area is a multiline TextBox; the model keeps the caret and the
// selection anchor itself (a TextBox cannot hold a backward selection) and writes them back to the
// TextBox after every action. Keys are looked up in a key map and run as edit actions.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.TextEditor.Actions;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
	public class Caret
	{
		readonly TextArea textArea;
		internal int offset;

		public Caret(TextArea textArea)
		{
			this.textArea = textArea;
		}

		public int Offset
		{
			get { return offset; }
		}

		public int Line
		{
			get { return Position.Y; }
		}

		public int Column
		{
			get { return Position.X; }
		}

		public TextLocation Position
		{
			get { return textArea.Document.OffsetToPosition(offset); }
			set { offset = textArea.Document.PositionToOffset(value); }
		}
	}

	public class DefaultSelection
	{
		public TextLocation StartPosition;
		public TextLocation EndPosition;
		public int Offset;
		public int Length;
	}

	public class SelectionManager
	{
		readonly TextArea textArea;
		internal int? anchor;
		internal int end;

		public SelectionManager(TextArea textArea)
		{
			this.textArea = textArea;
		}

		public bool HasSomethingSelected
		{
			get { return anchor.HasValue && anchor.Value != end; }
		}

		public int SelectionStart
		{
			get { return HasSomethingSelected ? Math.Min(anchor.Value, end) : textArea.Caret.Offset; }
		}

		public int SelectionLength
		{
			get { return HasSomethingSelected ? Math.Abs(anchor.Value - end) : 0; }
		}

		public string SelectedText
		{
			get { return textArea.Text.Substring(SelectionStart, SelectionLength); }
		}

		public List<DefaultSelection> SelectionCollection
		{
			get {
				List<DefaultSelection> list = new List<DefaultSelection>();
				if (HasSomethingSelected) {
					list.Add(new DefaultSelection {
						Offset = SelectionStart,
						Length = SelectionLength,
						StartPosition = textArea.Document.OffsetToPosition(SelectionStart),
						EndPosition = textArea.Document.OffsetToPosition(SelectionStart + SelectionLength)
					});
				}
				return list;
			}
		}

		public void ClearSelection()
		{
			anchor = null;
		}

		public TextLocation NextValidPosition(int line)
		{
			return new TextLocation(0, Math.Min(line, textArea.Document.TotalNumberOfLines - 1));
		}

		public void SetSelection(int offset, int length)
		{
			anchor = offset;
			end = textArea.Caret.offset = offset + length;
		}

		/// <summary>
		/// Where a selection exists, the caret has moved to to and from is the selection's moving
		/// end, the anchor stays; otherwise from becomes the anchor. The caret ends at to.
		/// </summary>
		public void ExtendSelection(TextLocation from, TextLocation to)
		{
			int fromOffset = textArea.Document.PositionToOffset(from);
			int toOffset = textArea.Document.PositionToOffset(to);
			if (!HasSomethingSelected || fromOffset != end || textArea.Caret.offset != toOffset) {
				anchor = fromOffset;
			}
			end = textArea.Caret.offset = toOffset;
		}
	}

	public partial class TextArea : TextBox
	{
		public readonly Caret Caret;
		public readonly SelectionManager SelectionManager;
		public readonly TextDocument Document;
		public readonly TextAreaClipboardHandler ClipboardHandler;
		public bool AutoClearSelection;
		public readonly Dictionary<Keys, AbstractEditAction> EditActions = new Dictionary<Keys, AbstractEditAction>();
		int desiredColumn;
		int shownStart = -1;
		int shownLength = -1;

		public TextArea()
		{
			Multiline = true;
			AcceptsTab = true;
			AcceptsReturn = true;
			WordWrap = false;
			HideSelection = false;
			ScrollBars = ScrollBars.Both;
			// An empty menu keeps Mono's own TextBox menu away; the program shows its own on MouseUp.
			ContextMenu = new ContextMenu();
			Caret = new Caret(this);
			SelectionManager = new SelectionManager(this);
			Document = new TextDocument(this);
			ClipboardHandler = new TextAreaClipboardHandler(this);
			EditActions[Keys.Left] = new CaretLeft();
			EditActions[Keys.Right] = new CaretRight();
			EditActions[Keys.Up] = new CaretUp();
			EditActions[Keys.Down] = new CaretDown();
			EditActions[Keys.Home] = new Home();
			EditActions[Keys.End] = new End();
			EditActions[Keys.Control | Keys.Home] = new MoveToStart();
			EditActions[Keys.Control | Keys.End] = new MoveToEnd();
			EditActions[Keys.PageUp] = new MovePageUp();
			EditActions[Keys.PageDown] = new MovePageDown();
			EditActions[Keys.Control | Keys.Left] = new WordLeft();
			EditActions[Keys.Control | Keys.Right] = new WordRight();
			EditActions[Keys.Shift | Keys.Left] = new ShiftCaretLeft();
			EditActions[Keys.Shift | Keys.Right] = new ShiftCaretRight();
			EditActions[Keys.Shift | Keys.Up] = new ShiftCaretUp();
			EditActions[Keys.Shift | Keys.Down] = new ShiftCaretDown();
			EditActions[Keys.Shift | Keys.Home] = new ShiftHome();
			EditActions[Keys.Shift | Keys.End] = new ShiftEnd();
			EditActions[Keys.Control | Keys.Shift | Keys.Home] = new ShiftMoveToStart();
			EditActions[Keys.Control | Keys.Shift | Keys.End] = new ShiftMoveToEnd();
			EditActions[Keys.Shift | Keys.PageUp] = new ShiftMovePageUp();
			EditActions[Keys.Shift | Keys.PageDown] = new ShiftMovePageDown();
			EditActions[Keys.Control | Keys.Shift | Keys.Left] = new ShiftWordLeft();
			EditActions[Keys.Control | Keys.Shift | Keys.Right] = new ShiftWordRight();
			EditActions[Keys.Control | Keys.A] = new SelectWholeDocument();
			EditActions[Keys.Escape] = new ClearAllSelections();
			EditActions[Keys.Control | Keys.B] = new GotoMatchingBrace();
			EditActions[Keys.Control | Keys.Shift | Keys.Delete] = new DeleteToLineEnd();
		}

		public bool IsReadOnly(int offset, int length)
		{
			return ReadOnly;
		}

		public int VisibleLineCount
		{
			get { return Math.Max(1, ClientSize.Height / Math.Max(1, Font.Height)); }
		}

		public int DesiredColumn
		{
			get { return desiredColumn; }
		}

		public void SetDesiredColumn()
		{
			desiredColumn = Caret.Column;
		}

		/// <summary>
		/// The bracket just before the caret, else the one at it, and its match; null if there is
		/// none or it has no match.
		/// </summary>
		public BracketHighlight FindMatchingBracketHighlight()
		{
			string text = Text;
			const string open = "([{<";
			const string close = ")]}>";
			foreach (int at in new[] { Caret.Offset - 1, Caret.Offset }) {
				if (at < 0 || at >= text.Length) {
					continue;
				}
				int kind = open.IndexOf(text[at]);
				int step = 1;
				if (kind < 0) {
					kind = close.IndexOf(text[at]);
					step = -1;
				}
				if (kind < 0) {
					continue;
				}
				int depth = 0;
				for (int i = at; i >= 0 && i < text.Length; i += step) {
					if (text[i] == open[kind]) {
						depth += step;
					} else if (text[i] == close[kind]) {
						depth -= step;
					}
					if (depth == 0) {
						int openAt = Math.Min(at, i);
						int closeAt = Math.Max(at, i);
						return new BracketHighlight(Document.OffsetToPosition(openAt), Document.OffsetToPosition(closeAt));
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Takes over a caret or selection that the TextBox itself changed (typing, mouse).
		/// </summary>
		internal void ReadFromTextBox()
		{
			if (SelectionStart == shownStart && SelectionLength == shownLength && Caret.Offset <= TextLength) {
				return;
			}
			SelectionManager.anchor = SelectionLength > 0 ? (int?)SelectionStart : null;
			SelectionManager.end = Caret.offset = SelectionStart + SelectionLength;
			SetDesiredColumn();
		}

		internal void WriteToTextBox()
		{
			Caret.offset = Math.Min(Caret.offset, TextLength);
			Select(SelectionManager.SelectionStart, SelectionManager.SelectionLength);
			shownStart = SelectionStart;
			shownLength = SelectionLength;
			ScrollToCaret();
		}

		/// <summary>
		/// Runs the edit action bound to keyData; false where no action is bound to it.
		/// </summary>
		public bool ExecuteDialogKey(Keys keyData)
		{
			AbstractEditAction action;
			if (!EditActions.TryGetValue(keyData, out action)) {
				return false;
			}
			ReadFromTextBox();
			AutoClearSelection = true;
			action.Execute(this);
			if (AutoClearSelection) {
				SelectionManager.ClearSelection();
			}
			WriteToTextBox();
			return true;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (ExecuteDialogKey(keyData)) {
				return true;
			}
			if (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Shift | Keys.Insert)) {
				ClipboardHandler.Paste(this, EventArgs.Empty);
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Replaces the selection (or inserts at the caret) with text; the caret ends after it.
		/// </summary>
		public void InsertString(string text)
		{
			ReadFromTextBox();
			int start = SelectionManager.SelectionStart;
			Document.Replace(start, SelectionManager.SelectionLength, text);
			SelectionManager.ClearSelection();
			Caret.offset = start + text.Length;
			WriteToTextBox();
		}
	}
}
