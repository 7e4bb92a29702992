/*
 * Exercises the TextEditorControl used by the program, covering keyboard selection, bracket jumps,
 * deleting to line end, InsertText, search and replace, the context menu event, paste and HTML
 * formatting. Every test runs through On, which builds a fresh form with a docked editor inside
 * App.Run and disposes it afterwards. Keys are sent through Press, which calls ExecuteDialogKey
 * directly instead of simulating input and asserts that each key is handled. Selections and caret
 * positions are then checked as offsets into the text.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using Xunit;

namespace WebofficeNet.Tests
{
    public class TextEditorTests
    {
        /// <summary>
        /// On assigns both fields afresh for every test, and xUnit creates a new instance of the
        /// class per test.
        /// </summary>
        Form form;
        TextEditorControl editor;
        /// <summary>
        /// The text area of the active view, looked up on each access. Caret, selection and key
        /// handling are reached through it.
        /// </summary>
        TextArea Area => editor.ActiveTextAreaControl.TextArea;

        /// <summary>
        /// Runs the test on the program's UI thread with the control in a form of its own.
        /// </summary>
        void On(Action test)
        {
            App.Run(() =>
            {
                // The using block disposes the form, and the editor with it, once the test body
                // returns, so no window stays open between tests. App.Run is told not to open a
                // site.
                using (form = new Form())
                {
                    editor = new TextEditorControl { Dock = DockStyle.Fill };
                    form.Controls.Add(editor);
                    form.Show();
                    test();
                }
            }, openSite: false);
        }

        /// <summary>
        /// Fails naming the key if the text area does not handle it.
        /// </summary>
        void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
                Assert.True(Area.ExecuteDialogKey(key), key.ToString());
        }

        [Fact]
        public void ShiftKeysExtendTheSelectionFromWhereItWasAndPlainKeysDropIt()
        {
            On(() =>
            {
                editor.Text = "alpha beta\ngamma delta";
                Press(Keys.Right, Keys.Right);
                Press(Keys.Shift | Keys.Right, Keys.Shift | Keys.Right);
                Assert.Equal("ph", editor.SelectedText);
                Press(Keys.Control | Keys.Shift | Keys.Right);
                Assert.Equal("pha ", editor.SelectedText);
                Press(Keys.Shift | Keys.Down);
                Assert.Equal("pha beta\ngamma ", editor.SelectedText);
                Press(Keys.Shift | Keys.End);
                Assert.Equal("pha beta\ngamma delta", editor.SelectedText);
                Press(Keys.Control | Keys.Shift | Keys.Home);
                Assert.Equal("al", editor.SelectedText);
                Press(Keys.Shift | Keys.PageDown);
                Assert.Equal("pha beta\n", editor.SelectedText);
                Press(Keys.Left);
                Assert.Equal("", editor.SelectedText);
                Assert.Equal(new TextLocation(10, 0), Area.Caret.Position);
                Assert.Equal(Area.SelectionStart, Area.Caret.Offset);
                Assert.Equal(0, Area.SelectionLength);
            });
        }

        [Fact]
        public void SelectionRunsBackwardsAndShrinksToItsAnchor()
        {
            On(() =>
            {
                // The caret goes to 13, then word-left to 8 and one more to 7, selecting " three"
                // with the anchor at 13. Two Shift+Right shrink it to 9..13, "hree". Shift+Home
                // extends to 0, and Ctrl+Shift+End returns the caret onto the anchor, leaving
                // nothing selected.
                editor.Text = "one two three";
                Press(Keys.Control | Keys.End);
                Press(Keys.Control | Keys.Shift | Keys.Left);
                Press(Keys.Shift | Keys.Left);
                Assert.Equal(" three", editor.SelectedText);
                Assert.Equal(7, Area.Caret.Offset);
                Press(Keys.Shift | Keys.Right, Keys.Shift | Keys.Right);
                Assert.Equal("hree", editor.SelectedText);
                Assert.Equal(9, Area.Caret.Offset);
                Press(Keys.Shift | Keys.Home);
                Assert.Equal("one two three", editor.SelectedText);
                Press(Keys.Control | Keys.Shift | Keys.End);
                Assert.False(Area.SelectionManager.HasSomethingSelected);
            });
        }

        [Fact]
        public void SelectAllEscapeBraceAndDeleteToLineEnd()
        {
            On(() =>
            {
                editor.Text = "if (a(b)) x;\nnext";
                // Ctrl+A widens a partial selection to the whole text, and Escape clears it.
                Press(Keys.Shift | Keys.Right, Keys.Control | Keys.A);
                Assert.Equal(editor.Text, editor.SelectedText);
                Press(Keys.Escape);
                Assert.False(Area.SelectionManager.HasSomethingSelected);

                // Column 4 is just after the "(" at 3. Ctrl+B jumps past its matching ")" at 8 to
                // offset 9, and pressed there it jumps back to 4. On the line "next", which has no
                // bracket, the caret stays put.
                Area.Caret.Position = new TextLocation(4, 0);
                Press(Keys.Control | Keys.B);
                Assert.Equal(9, Area.Caret.Offset);
                Press(Keys.Control | Keys.B);
                Assert.Equal(4, Area.Caret.Offset);
                Area.Caret.Position = new TextLocation(0, 1);
                Press(Keys.Control | Keys.B);
                Assert.Equal(new TextLocation(0, 1), Area.Caret.Position);

                // At offset 9, Ctrl+Shift+Delete removes " x;" up to the line end. Pressed at the
                // line end it does not join the next line, and on a read-only area it changes
                // nothing.
                Area.Caret.Position = new TextLocation(9, 0);
                Press(Keys.Control | Keys.Shift | Keys.Delete);
                Assert.Equal("if (a(b))\nnext", editor.Text);
                Press(Keys.Control | Keys.Shift | Keys.Delete);
                Assert.Equal("if (a(b))\nnext", editor.Text);
                Area.ReadOnly = true;
                Area.Caret.Position = new TextLocation(0, 1);
                Press(Keys.Control | Keys.Shift | Keys.Delete);
                Assert.Equal("if (a(b))\nnext", editor.Text);
            });
        }

        [Fact]
        public void TypingAndTheMouseMoveTheCaretAndTheSelection()
        {
            On(() =>
            {
                // Setting SelectedText with nothing selected inserts at the caret and leaves the
                // caret after "zz" at column 2. Shift+Down then selects the line break plus "if",
                // which X replaces. Select(3, 4) takes an offset and a length. Replacing a
                // select-all leaves no selection behind.
                editor.Text = "\nif (a[1])";
                Press(Keys.Control | Keys.Home);
                Area.SelectedText = "zz";
                Press(Keys.Shift | Keys.Down);
                Area.SelectedText = "X";
                Assert.Equal("zzX (a[1])", editor.Text);
                Area.Select(3, 4);
                Assert.Equal(" (a[", editor.SelectedText);
                Press(Keys.Control | Keys.A);
                Area.SelectedText = "new";
                Assert.Equal("", editor.SelectedText);
            });
        }

        [Fact]
        public void InsertTextWrapsTheSelectionOrInsertsAtTheCaret()
        {
            On(() =>
            {
                editor.Text = "say hello";
                // End then Ctrl+Shift+Left selects "hello" (4..9), and InsertText wraps it,
                // putting the caret after the closing string. With no selection, the opening
                // string goes in at the caret and the caret lands after it, at 4.
                Press(Keys.End, Keys.Control | Keys.Shift | Keys.Left);
                editor.InsertText("<b>", "</b>");
                Assert.Equal("say <b>hello</b>", editor.Text);
                Assert.Equal(editor.Text.Length, Area.Caret.Offset);
                Press(Keys.Home);
                editor.InsertText("<br>", "");
                Assert.Equal("<br>say <b>hello</b>", editor.Text);
                Assert.Equal(4, Area.Caret.Offset);
            });
        }

        [Fact]
        public void ReplaceNextReplacesTheSelectedMatchAndSelectsTheNext()
        {
            On(() =>
            {
                // As these tests use the flags, the first is whole words, the third match case,
                // the fourth regular expressions and the fifth the selection. The handler counts
                // searches that find nothing. The first call only selects "cat" at 0. The second
                // replaces it and selects the "cat" at 8, skipping "Cat". The third replaces that
                // one and raises the handler once.
                editor.Text = "cat Cat cat";
                int zero = 0;
                EventHandler zeroFound = (s, e) => zero++;
                editor.SerachAndReplaceTextNext("cat", false, true, true, false, false, zeroFound, "dog");
                Assert.Equal("cat", editor.SelectedText);
                Assert.Equal(0, Area.SelectionManager.SelectionStart);
                editor.SerachAndReplaceTextNext("cat", false, true, true, false, false, zeroFound, "dog");
                Assert.Equal("dog Cat cat", editor.Text);
                Assert.Equal(8, Area.SelectionManager.SelectionStart);
                editor.SerachAndReplaceTextNext("cat", false, true, true, false, false, zeroFound, "dog");
                Assert.Equal("dog Cat dog", editor.Text);
                Assert.Equal(1, zero);

                // Without match case, "CAT" finds "Cat", since the dogs no longer match. The next
                // call replaces it with x, finds nothing after it, and raises the handler again.
                editor.SerachAndReplaceTextNext("CAT", false, false, false, false, false, zeroFound, "x");
                Assert.Equal("Cat", editor.SelectedText);
                editor.SerachAndReplaceTextNext("CAT", false, false, false, false, false, zeroFound, "x");
                Assert.Equal("dog x dog", editor.Text);
                Assert.Equal(2, zero);
            });
        }

        [Fact]
        public void ReplaceNextKeepsWordsWholeAndStaysInTheSelectedRange()
        {
            On(() =>
            {
                int zero = 0;
                EventHandler zeroFound = (s, e) => zero++;
                // With whole words, the "cat" inside "catalog" is no match even though it is
                // selected. The first call therefore moves to the last word, and the second
                // replaces only that one.
                editor.Text = "catalog cat";
                Area.SelectionManager.SetSelection(0, 3);
                editor.SerachAndReplaceTextNext("cat", true, true, false, false, false, zeroFound, "dog");
                editor.SerachAndReplaceTextNext("cat", true, true, false, false, false, zeroFound, "dog");
                Assert.Equal("catalog dog", editor.Text);

                // Starting from the selection at 8, the leading "cat" at 0 is left alone while the
                // later two are replaced. The handler is raised twice over the three calls.
                editor.Text = "cat one cat two cat";
                Area.SelectionManager.SetSelection(8, 11);
                for (int i = 0; i < 3; i++)
                    editor.SerachAndReplaceTextNext("cat", false, true, false, false, true, zeroFound, "dog");
                Assert.Equal("cat one dog two dog", editor.Text);
                Assert.Equal(2, zero);
                // The selection 0..11 covers "cat one dog". Searching "dog" selects the one at 8,
                // while searching "cat" only selects the one at 0 without replacing it.
                Area.SelectionManager.SetSelection(0, 11);
                editor.SerachAndReplaceTextNext("dog", false, false, false, false, true, zeroFound, "cat");
                Assert.Equal(8, Area.SelectionManager.SelectionStart);
                Area.SelectionManager.SetSelection(0, 11);
                editor.SerachAndReplaceTextNext("cat", false, false, false, false, true, zeroFound, "dog");
                Assert.Equal("cat one dog two dog", editor.Text);
                Assert.Equal(0, Area.SelectionManager.SelectionStart);
            });
        }

        [Fact]
        public void ReplaceAllHonoursWholeWordsCaseRegexAndSelection()
        {
            On(() =>
            {
                int zero = 0;
                EventHandler zeroFound = (s, e) => zero++;
                // With whole words and no match case, "in" and "IN" change but "inner" does not.
                // With match case and no whole words, the "in" inside "inner" changes but "IN"
                // does not.
                editor.Text = "in inner IN";
                editor.SerachAndReplaceTextAll("in", true, true, false, false, false, zeroFound, "out");
                Assert.Equal("out inner out", editor.Text);
                editor.Text = "in inner IN";
                editor.SerachAndReplaceTextAll("in", false, true, true, false, false, zeroFound, "_");
                Assert.Equal("_ _ner IN", editor.Text);
                editor.Text = "a1 b22 c";
                // With regex on, $2$1 swaps the groups, turning a1 into 1a and b22 into 22b. With
                // regex off, "." matches only the dots.
                editor.SerachAndReplaceTextAll(@"([a-z])(\d+)", false, true, true, true, false, zeroFound, "$2$1");
                Assert.Equal("1a 22b c", editor.Text);
                editor.Text = "x.x x.x";
                editor.SerachAndReplaceTextAll(".", false, true, true, false, false, zeroFound, "-");
                Assert.Equal("x-x x-x", editor.Text);
                // With the selection on the middle "aa" (3..5), the first word stays and the later
                // two become "b", with the selection covering "b b" afterwards. Only the search
                // for "zz", which finds nothing, raises the handler.
                editor.Text = "aa aa aa";
                Area.SelectionManager.SetSelection(3, 5);
                editor.SerachAndReplaceTextAll("aa", false, true, true, false, true, zeroFound, "b");
                Assert.Equal("aa b b", editor.Text);
                Assert.Equal("b b", editor.SelectedText);
                Assert.Equal(0, zero);
                editor.SerachAndReplaceTextAll("zz", false, true, true, false, false, zeroFound, "b");
                Assert.Equal(1, zero);
            });
        }

        [Fact]
        public void RightClickRaisesShowContextMenu()
        {
            On(() =>
            {
                // OnMouseUp is protected on Control, so it is invoked through reflection. A left
                // release raises nothing, a right release raises ShowContextMenu with the mouse
                // position, and the area's own context menu stays empty.
                Point? at = null;
                editor.ActiveTextAreaControl.ShowContextMenu += (s, e) => at = e.Location;
                MethodInfo onMouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
                onMouseUp.Invoke(Area, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 6, 0) });
                Assert.Null(at);
                onMouseUp.Invoke(Area, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 6, 0) });
                Assert.Equal(new Point(5, 6), at);
                Assert.Empty(Area.ContextMenu.MenuItems);
            });
        }

        [Fact]
        public void PasteInsertsTextOrRaisesOnPasteImage()
        {
            On(() =>
            {
                // Clipboard text goes in at the caret (offset 1) without raising OnPasteImage. A
                // data object holding only a 3 by 2 bitmap raises it with that image and leaves
                // the text unchanged.
                Image pasted = null;
                Area.ClipboardHandler.OnPasteImage += (s, e) => pasted = e.Image;
                editor.Text = "ab";
                Press(Keys.Right);
                Clipboard.SetText("XY");
                Area.ClipboardHandler.Paste(Area, EventArgs.Empty);
                Assert.Equal("aXYb", editor.Text);
                Assert.Null(pasted);

                DataObject image = new DataObject();
                image.SetData(DataFormats.Bitmap, new Bitmap(3, 2));
                Area.ClipboardHandler.Paste(image);
                Assert.Equal("aXYb", editor.Text);
                Assert.NotNull(pasted);
                Assert.Equal(new Size(3, 2), pasted.Size);
            });
        }

        [Fact]
        public void FormatCodeReindentsHtmlOnly()
        {
            On(() =>
            {
                // HTML is reindented three spaces per level. Block tags get their own lines, while
                // the inline link stays on the paragraph's line and </p> moves below it. Empty
                // text stays empty, and with the language set to CSS the text is left as it is
                // even though it holds tags.
                editor.Text = "<div class=\"links\"><p><a href=\"/attachments/2/readme.txt\">readme</a></p><ul><li>one</li><li>two</li></ul></div>";
                editor.FormatCode();
                Assert.Equal("<div class=\"links\">\n   <p><a href=\"/attachments/2/readme.txt\">readme</a>\n   </p>\n   <ul>\n      <li>one</li>\n      <li>two</li>\n   </ul>\n</div>", editor.Text);
                editor.Text = "";
                editor.FormatCode();
                Assert.Equal("", editor.Text);
                editor.Language = TextEditorControlBase.Lanuguage.CSS;
                editor.Text = "a{b:c}<div><p>";
                editor.FormatCode();
                Assert.Equal("a{b:c}<div><p>", editor.Text);
            });
        }

        [Fact]
        public void FormatterLeavesVoidTagsAndCommentsWithoutDepth()
        {
            On(() =>
            {
                // Void tags, self-closed tags and comments stay at the div's inner depth without
                // deepening it, and the unclosed <p> after the div stays at the outer level.
                editor.Text = "<div>\n<br>\n<br/>\n<img src=x>\n<!-- c -->\n<input type=text>\n</div>\n<p>";
                editor.FormatCode();
                Assert.Equal("<div>\n   <br>\n   <br/>\n   <img src=x>\n   <!-- c -->\n   <input type=text>\n</div>\n<p>", editor.Text);
            });
        }
    }
}
