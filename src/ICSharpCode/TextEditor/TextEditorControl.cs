using System;
using System.Text.RegularExpressions;

namespace ICSharpCode.TextEditor
{
	public partial class TextEditorControl
	{
		public TextEditorControl()
		{
			Language = Lanuguage.HTML;
		}

		public Lanuguage Language { get; set; }

		public string SelectedText
		{
			get {
				ActiveTextAreaControl.TextArea.ReadFromTextBox();
				return ActiveTextAreaControl.TextArea.SelectionManager.SelectedText;
			}
		}

		/// <summary>
		/// Puts before and after around the selection, or inserts them at the caret; the caret ends
		/// after the inserted text.
		/// </summary>
		public void InsertText(string before, string after)
		{
			TextArea textArea = ActiveTextAreaControl.TextArea;
			textArea.ReadFromTextBox();
			textArea.InsertString(before + textArea.SelectionManager.SelectedText + after);
		}

		/// <summary>
		/// Re-indents the text with CodeFormatter (HTML only; other languages stay as they are).
		/// </summary>
		public void FormatCode()
		{
			Text = new CodeFormatter().Formatter(this);
		}

		/// <summary>
		/// The search pattern (null for an empty text), and the range that is searched: the
		/// selection where asked, else the whole text.
		/// </summary>
		private Regex BeginSearch(string find, bool wholeWords, bool caseSensitive, bool regex, bool selectedOnly, out int start, out int end)
		{
			TextArea textArea = ActiveTextAreaControl.TextArea;
			textArea.ReadFromTextBox();
			start = selectedOnly ? textArea.SelectionManager.SelectionStart : 0;
			end = selectedOnly ? start + textArea.SelectionManager.SelectionLength : Text.Length;
			if (string.IsNullOrEmpty(find))
				return null;
			string pattern = regex ? find : Regex.Escape(find);
			if (wholeWords)
				pattern = @"\b" + pattern + @"\b";
			return new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
		}

		// The range of a "selected text only" search, kept while the selection is the match found in it.
		int keptRangeStart, keptRangeEnd, keptMatchStart = -1, keptMatchLength;

		/// <summary>
		/// Where the selection is a match it is replaced; then the next match in that direction
		/// (within the selection, where asked) is selected. No next match calls zeroFound.
		/// A new "selected text only" range is first searched from its edge, without replacing.
		/// </summary>
		public void SerachAndReplaceTextNext(string find, bool wholeWords, bool forward, bool caseSensitive, bool regex, bool selectedOnly, EventHandler zeroFound, string replace)
		{
			int rangeStart, rangeEnd;
			Regex search = BeginSearch(find, wholeWords, caseSensitive, regex, selectedOnly, out rangeStart, out rangeEnd);
			if (search == null)
				return;
			TextArea textArea = ActiveTextAreaControl.TextArea;
			SelectionManager selection = textArea.SelectionManager;
			int caret = forward ? selection.SelectionStart + selection.SelectionLength : selection.SelectionStart;
			bool kept = selectedOnly && selection.SelectionStart == keptMatchStart && selection.SelectionLength == keptMatchLength;
			if (kept)
			{
				rangeStart = keptRangeStart;
				rangeEnd = keptRangeEnd;
			}
			else if (selectedOnly)
				caret = forward ? rangeStart : rangeEnd;
			if (selection.HasSomethingSelected && (kept || !selectedOnly))
			{
				Match selected = search.Match(Text, selection.SelectionStart);
				if (selected.Success && selected.Index == selection.SelectionStart && selected.Length == selection.SelectionLength)
				{
					string replacement = regex ? selected.Result(replace) : replace;
					textArea.InsertString(replacement);
					rangeEnd += replacement.Length - selected.Length;
					caret = forward ? selected.Index + replacement.Length : selected.Index;
				}
			}
			Match next = null;
			foreach (Match m in search.Matches(Text.Substring(0, rangeEnd)))
			{
				if (m.Index < rangeStart || m.Length == 0)
					continue;
				if (forward ? m.Index >= caret : m.Index + m.Length <= caret)
				{
					next = m;
					if (forward)
						break;
				}
			}
			keptMatchStart = -1;
			if (next == null)
			{
				zeroFound?.Invoke(this, EventArgs.Empty);
				return;
			}
			selection.SetSelection(next.Index, next.Length);
			textArea.WriteToTextBox();
			if (selectedOnly)
			{
				keptRangeStart = rangeStart;
				keptRangeEnd = rangeEnd;
				keptMatchStart = next.Index;
				keptMatchLength = next.Length;
			}
		}

		/// <summary>
		/// Replaces every match (within the selection, where asked); none calls zeroFound.
		/// </summary>
		public void SerachAndReplaceTextAll(string find, bool wholeWords, bool forward, bool caseSensitive, bool regex, bool selectedOnly, EventHandler zeroFound, string replace)
		{
			int start, end;
			Regex search = BeginSearch(find, wholeWords, caseSensitive, regex, selectedOnly, out start, out end);
			if (search == null)
				return;
			TextArea textArea = ActiveTextAreaControl.TextArea;
			string range = Text.Substring(start, end - start);
			if (!search.IsMatch(range))
			{
				zeroFound?.Invoke(this, EventArgs.Empty);
				return;
			}
			string replaced = search.Replace(range, m => regex ? m.Result(replace) : replace);
			textArea.Document.Replace(start, range.Length, replaced);
			if (selectedOnly)
				textArea.SelectionManager.SetSelection(start, replaced.Length);
			else
			{
				textArea.SelectionManager.ClearSelection();
				textArea.Caret.Position = new TextLocation(0, 0);
			}
			textArea.WriteToTextBox();
		}
	}
}
