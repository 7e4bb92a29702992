/*
 * UI tests for the attachments window, uploading files and pasting their snippets, editor commands
 * (table, colours, image paste, code formatting, attachment renaming) and the replace dialog. Each
 * test runs inside App.Run on the program's UI thread against a fresh SiteServer. Tests press
 * controls or call private handlers by reflection, register answers for the dialogs each action
 * opens, and check both the editor text and the server's state. The tree addresses pages by id,
 * but the server's Pages list is by position: page 2 is Pages[1] and page 3 is Pages[2], because
 * the server creates pages 1 to 4 in order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using Ozeki;
using WebofficeNet.MesageWindows;
using WebofficeNet.MessageWindows;
using WebofficeNet.UserControls;
using Xunit;

namespace WebofficeNet.Tests
{
    public class AttachmentsAndCommandsTests
    {
        static OzFormMain F => App.Form;

        static void Click(object form, string button)
        {
            // The named field may be a tool strip item or a plain button; any other control type
            // fails the cast.
            object control = App.Field(form, button);
            if (control is ToolStripItem)
                ((ToolStripItem)control).PerformClick();
            else
                ((Button)control).PerformClick();
        }

        /// <summary>
        /// Answers the next file dialog (Mono's CommonDialog form): types the files into its name
        /// box and presses its Open button.
        /// </summary>
        static void AnswerFileDialog(params string[] files)
        {
            // Registered for Form, so it takes whatever modal form opens next and must be queued
            // just before the action that opens the file dialog. Quoting each path and joining
            // them with spaces is how several files are typed into the name box at once.
            App.Answer<Form>(dialog =>
            {
                FileDialog owner = (FileDialog)App.Field(dialog, "owner");
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner)).Text = string.Join(" ", files.Select(f => "\"" + f + "\""));
                // Calls the dialog's private Open handler directly, as if the Open button had been
                // pressed.
                App.Call(typeof(FileDialog), owner, "OnClickOpenSaveButton", null, EventArgs.Empty);
            });
        }

        static string Temp(string name, string text)
        {
            // Files of the same name in the temp folder are overwritten, so tests can run again.
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text);
            return path;
        }

        static void Select(string text)
        {
            // Selects the first occurrence of the text; the text must be present.
            F.Editor.ActiveTextAreaControl.TextArea.SelectionManager.SetSelection(F.Editor.Text.IndexOf(text), text.Length);
        }

        [Fact]
        public void AttachmentsWindowListsCreatesRenamesEditsAndDeletes()
        {
            App.Run(() =>
            {
                App.OpenPage(2);
                App.SelectTab("content_en");
                App.Menu("File", "Attachments...").PerformClick();
                // The attachments window is modeless, so the dialog timer leaves it alone and the
                // test drives it directly.
                OzFormAttachments window = Application.OpenForms.OfType<OzFormAttachments>().Single();
                DataGridView grid = (DataGridView)App.Field(window, "Dgv_AttachmentFiles");
                // The list fills asynchronously. Page 2 starts with only readme.txt, so one row
                // means the list has loaded.
                App.WaitFor(() => grid.Rows.Count == 1);
                // The base URL has the form the server gives in the first line of its attachment
                // list: the site, then attachments/2/.
                Assert.Equal(App.Site + "attachments/2/", ((Label)App.Field(window, "Lb_BaseUrl")).Text);

                AnswerFileDialog(Temp("one.js", "1"), Temp("two.js", "2"));
                Click(window, "TSB_Upload");
                // Three rows are readme.txt and the two uploads. The please-wait form must also be
                // gone before the server's files are checked.
                App.WaitFor(() => grid.Rows.Count == 3 && !Application.OpenForms.OfType<FormPleaseWait>().Any());
                Assert.Equal(new[] { "one.js", "readme.txt", "two.js" }, App.Server.Pages[1].Attachments.Keys.OrderBy(k => k));

                App.Answer<FormNewFile>(d => { d.textBox1.Text = "new.txt"; d.DialogResult = DialogResult.OK; });
                Click(window, "Tsb_Newfile");
                App.WaitFor(() => grid.Rows.Count == 4);
                Assert.False(Application.OpenForms.OfType<FormPleaseWait>().Any());
                // A file created in the window is stored on the server with no content.
                Assert.Equal("", App.Server.Pages[1].Attachments["new.txt"].Length == 0 ? "" : "not empty");

                // The new file is the current row, so the rename below acts on it.
                Assert.Equal("new.txt", App.Field(window, "CurrentRowText"));
                App.Answer<RenameDialog>(d => { d.textBox1.Text = "renamed.css"; d.DialogResult = DialogResult.OK; });
                App.Call(typeof(OzFormAttachments), window, "ContextItem_Click", null, EventArgs.Empty);
                // Rows are sorted by name, so after the rename they are one.js, readme.txt,
                // renamed.css and two.js, which puts renamed.css at row 2.
                App.WaitFor(() => grid.Rows.Count == 4 && (string)grid.Rows[2].Cells[0].Value == "renamed.css");

                grid.CurrentCell = grid.Rows[2].Cells[0];
                App.Call(typeof(OzFormAttachments), window, "Dgv_AttachmentFiles_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, 2));
                // A double-click inserts a relative link to the file ahead of the page's existing
                // content.
                Assert.Equal("<a href=\"attachments/2/renamed.css\" target=\"_blank\">renamed.css</a><p>About us</p>", F.Editor.Text);

                // Replaced on the server directly, with non-ASCII text, to show the child editor
                // fetches the file again and decodes it as UTF-8.
                App.Server.Pages[1].Attachments["readme.txt"] = System.Text.Encoding.UTF8.GetBytes("Üdvözöljük a honlapon!");
                grid.CurrentCell = grid.Rows[1].Cells[1];
                // A click in column 1 of row 1 (readme.txt) opens the file in a child editor.
                App.Call(typeof(OzFormAttachments), window, "Dgv_AttachmentFiles_CellMouseClick", grid, new DataGridViewCellMouseEventArgs(1, 1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                FromChildEditor child = Application.OpenForms.OfType<FromChildEditor>().Single();
                Assert.Equal("Üdvözöljük a honlapon!", child.EditorText);
                ((TextEditorControl)App.Field(child, "editor")).Text = "Edited text ő.";
                child.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                Assert.Equal("Edited text ő.", System.Text.Encoding.UTF8.GetString(App.Server.Pages[1].Attachments["readme.txt"]));

                string download = Path.Combine(Path.GetTempPath(), "download.txt");
                // SaveFile downloads the URL into the given stream; the edited text comes back
                // unchanged.
                App.Call(typeof(OzFormAttachments), window, "SaveFile", App.Site + "attachments/2/readme.txt", File.Create(download));
                Assert.Equal("Edited text ő.", File.ReadAllText(download));
                // A second editor on readme.txt stays open through the deletions, so its save can
                // run later, after the server is gone.
                App.Call(typeof(OzFormAttachments), window, "Dgv_AttachmentFiles_CellMouseClick", grid, new DataGridViewCellMouseEventArgs(1, 1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                FromChildEditor offline = Application.OpenForms.OfType<FromChildEditor>().Single();
                ((TextEditorControl)App.Field(offline, "editor")).Text = "Kept offline.";

                foreach (string name in new[] { "readme.txt", "renamed.css", "two.js", "one.js" })
                {
                    // Traced on the sorted rows one.js, readme.txt, renamed.css and two.js.
                    // Deleting row 1 three times removes readme.txt, then renamed.css, then
                    // two.js, and only one.js is left at row 0.
                    int row = name == "one.js" ? 0 : 1;
                    Rectangle cell = grid.GetCellDisplayRectangle(0, row, false);
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0);
                    // The mouse down and up at a point 5 pixels inside the cell select the row
                    // through the grid's own click handling before Delete is pressed.
                    App.Call(typeof(DataGridView), grid, "OnMouseDown", click);
                    App.Call(typeof(DataGridView), grid, "OnMouseUp", click);
                    Click(window, "TSB_Delet");
                    Assert.False(App.Server.Pages[1].Attachments.ContainsKey(name));
                    Assert.DoesNotContain(name, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                }
                Assert.Empty(grid.Rows.Cast<DataGridViewRow>());
                // Once the last file is gone, Delete is disabled and the no-attachments label is
                // shown.
                Assert.False(((ToolStripItem)App.Field(window, "TSB_Delet")).Enabled);
                Assert.True(((Label)App.Field(window, "lb_NotAttachments")).Visible);
                window.Close();
                Assert.False(window.Visible);

                // Once the server is stopped, the offline editor's save fails. The text is
                // expected in a temp file named after the attachment, and the message gives that
                // path.
                App.Server.Stop();
                offline.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                string kept = Path.Combine(Path.GetTempPath(), "readme.txt");
                Assert.Equal("Could not upload readme.txt. The edited text is kept in:\n" + kept, App.Messages.Last());
                Assert.Equal("Kept offline.", File.ReadAllText(kept));
            });
        }

        [Fact]
        public void UploadSeveralFilesAndPasteTheirSnippets()
        {
            App.Run(() =>
            {
                // Page 3 starts with no attachments, so the server's list afterwards holds only
                // the two uploads.
                App.OpenPage(3);
                App.SelectTab("content_en");
                F.Editor.Text = "";
                AnswerFileDialog(Temp("a.png", "png"), Temp("b.zip", "zip"));
                App.Menu("Edit", "Upload file and paste...").PerformClick();
                App.WaitFor(() => F.Editor.Text.Contains("b.zip"));
                // Snippets follow the order of the selected files: the image snippet for a.png
                // comes first and the plain link for b.zip comes last.
                Assert.StartsWith("<p class=\"image\">\r\n   <figure>\r\n      <img src=\"/attachments/3/a.png\"", F.Editor.Text);
                Assert.EndsWith("<A href=\"/attachments/3/b.zip\" border=0/>b.zip</A>\r\n", F.Editor.Text);
                Assert.Equal(new[] { "a.png", "b.zip" }, App.Server.Pages[2].Attachments.Keys.OrderBy(k => k));
                // Waiting for the please-wait form to close keeps it from outlasting this test.
                App.WaitFor(() => !Application.OpenForms.OfType<FormPleaseWait>().Any());
            });
        }

        [Fact]
        public void SnippetDependsOnTheFileType()
        {
            App.Run(() =>
            {
                // No site is opened, because InsertFilePath only builds text from the file name
                // and the current node id. Page 7 need not exist.
                App.Ceo.Editor.currentNodeId = 7;
                Func<string, string> snippet = name =>
                {
                    F.Editor.Text = "";
                    App.Call(typeof(OzFormActions), null, "InsertFilePath", "/tmp/" + name);
                    return F.Editor.Text;
                };
                // Extensions match without regard to case, and the folder part of the path is
                // dropped. SVG and WebP give an image, WebM a video source, CSS a stylesheet link,
                // JS a script tag and any other type a plain link.
                Assert.Contains("<img src=\"/attachments/7/LOGO.SVG\"", snippet("LOGO.SVG"));
                Assert.Contains("<img src=\"/attachments/7/p.webp\"", snippet("p.webp"));
                Assert.Contains("<source src=\"/attachments/7/clip.webm\" type =\"video/webm\">", snippet("clip.webm"));
                Assert.Equal("<link rel=\"stylesheet\" href=\"/attachments/7/site.css\">\r\n", snippet("site.css"));
                Assert.Equal("<script src=\"/attachments/7/app.js\" type=\"text/javascript\"></script>\r\n", snippet("app.js"));
                Assert.Equal("<A href=\"/attachments/7/app.json\" border=0/>app.json</A>\r\n", snippet("app.json"));
            }, openSite: false);
        }

        [Fact]
        public void TableColoursImagePasteAndFormat()
        {
            App.Run(() =>
            {
                App.OpenPage(2);
                App.SelectTab("content_en");
                F.Editor.Text = "";
                // A table of 2 rows and 3 columns gives two tr blocks with three empty td cells
                // each, with CRLF line ends.
                App.Answer<InsertTableDialog>(d => { d.Rows.Value = 2; d.Columns.Value = 3; d.DialogResult = DialogResult.OK; });
                App.Menu("Edit", "Insert table...").PerformClick();
                Assert.Equal("<table border=1>\r\n" + string.Concat(Enumerable.Repeat("<tr>\r\n<td></td>\r\n<td></td>\r\n<td></td>\r\n</tr>\r\n", 2)) + "</table>\r\n", F.Editor.Text);

                F.Editor.Text = "word";
                Select("word");
                // The colour is set on the form's colour dialog before it opens; Answer<Form> then
                // closes that dialog with OK. 255, 10, 0 is written as #FF0A00, with two
                // upper-case hex digits per channel.
                F.colorDialog1.Color = Color.FromArgb(255, 10, 0);
                App.Answer<Form>(d => d.DialogResult = DialogResult.OK);
                App.Menu("Edit", "Font colour...").PerformClick();
                Assert.Equal("<font color=\"#FF0A00\">word</font>", F.Editor.Text);
                Select("word");
                F.colorDialog1.Color = Color.FromArgb(1, 2, 171);
                App.Answer<Form>(d => d.DialogResult = DialogResult.OK);
                App.Menu("Edit", "Highlight colour...").PerformClick();
                // The selection is the inner word again, so the highlight span goes inside the
                // earlier font tag. 1, 2, 171 gives #0102AB.
                Assert.Equal("<font color=\"#FF0A00\"><span style=\"background-color: #0102AB\">word</span></font>", F.Editor.Text);

                F.Editor.Text = "";
                App.Answer<FormNewFile>(d => { d.textBox1.Text = "shot.png"; d.DialogResult = DialogResult.OK; });
                // Pasting a bitmap asks for a file name through FormNewFile, uploads the image to
                // page 2 at its 4×3 size, keeps a copy in the temp folder and inserts an image
                // snippet.
                F.Editor.ActiveTextAreaControl.TextArea.ClipboardHandler.Paste(new DataObject(DataFormats.Bitmap, new Bitmap(4, 3)));
                Assert.Contains("<img src=\"/attachments/2/shot.png\"", F.Editor.Text);
                Assert.Equal(new Size(4, 3), Image.FromStream(new MemoryStream(App.Server.Pages[1].Attachments["shot.png"])).Size);
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "shot.png")));

                F.Editor.Text = "<div><p>a</p></div>";
                App.Menu("Edit", "Format code").PerformClick();
                // Nested tags are indented by three spaces, with LF line ends; trailing newlines
                // are trimmed before comparing.
                Assert.Equal("<div>\n   <p>a</p>\n</div>", F.Editor.Text.TrimEnd('\n'));
            });
        }

        [Fact]
        public void RenameAttachmentChecksTheSelectionAndTheServersAnswer()
        {
            App.Run(() =>
            {
                App.OpenPage(2);
                App.SelectTab("content_en");
                F.Editor.Text = "<a href=\"/attachments/2/readme.txt\">readme.txt</a> <img src=\"attachments/2/missing.png\">";
                // A selection that is not an attachment path gives the example message and changes
                // nothing.
                Select("<a");
                App.Menu("Edit", "Rename attachment...").PerformClick();
                Assert.Equal("Bad highlight! Example: attachments/111/image.png", App.Messages.Last());

                // The server has no missing.png, so the rename fails, its message box is closed
                // with OK, and the text is left as it was.
                Select("attachments/2/missing.png");
                App.Answer<RenameDialog>(d => { d.textBox1.Text = "found.png"; d.DialogResult = DialogResult.OK; });
                App.Menu("Edit", "Rename attachment...").PerformClick();
                Assert.Contains("missing.png", F.Editor.Text);

                string readme = "/attachments/2/readme.txt";
                // With readme.txt renamed to info.txt, both the href and the link text are
                // rewritten. A leading slash in the selection is accepted.
                F.Editor.ActiveTextAreaControl.TextArea.Select(F.Editor.Text.IndexOf(readme), readme.Length);
                App.Answer<RenameDialog>(d => { d.textBox1.Text = "info.txt"; d.DialogResult = DialogResult.OK; });
                App.Menu("Edit", "Rename attachment...").PerformClick();
                Assert.Equal("<a href=\"/attachments/2/info.txt\">info.txt</a> <img src=\"attachments/2/missing.png\">", F.Editor.Text);
                Assert.True(App.Server.Pages[1].Attachments.ContainsKey("info.txt"));
            });
        }

        [Fact]
        public void ReplaceDialogReplacesKeepsHistoryAndAnswersItsKeys()
        {
            App.Run(() =>
            {
                App.OpenPage(2);
                App.SelectTab("content_en");
                // The first Cat is capitalized to check that case-sensitive matching skips it.
                F.Editor.Text = "cat Cat cat";
                App.Menu("Edit", "Replace...").PerformClick();
                FormReplace replace = Application.OpenForms.OfType<FormReplace>().Single();
                Assert.Same(F.Editor, replace.syntaxHihglighting);
                ComboBox find = (ComboBox)App.Field(replace, "Cbx_Finds");
                ComboBox with = (ComboBox)App.Field(replace, "Cbx_replace");
                find.Text = "cat";
                with.Text = "dog";
                ((CheckBox)App.Field(replace, "CB_CaseSensitivity")).Checked = true;
                // The first press only finds and selects the first lower-case cat.
                Click(replace, "Bt_NextReplace");
                Assert.Equal("cat", F.Editor.SelectedText);

                // 0x0100 is WM_KEYDOWN. F3 goes to the hotkey's message filter, which replaces the
                // current selection and returns true to mark the key as handled.
                Message f3 = Message.Create(replace.Handle, 0x0100, (IntPtr)(int)Keys.F3, IntPtr.Zero);
                object nextHotkey = App.Field(replace, "NextHotkey");
                Assert.True((bool)App.Call(nextHotkey.GetType(), nextHotkey, "PreFilterMessage", f3));
                Assert.Equal("dog Cat cat", F.Editor.Text);
                // The remaining lower-case cat is replaced and Cat is left alone, because case
                // sensitivity is on.
                Click(replace, "bt_FindAll");
                Assert.Equal("dog Cat dog", F.Editor.Text);
                // Each box keeps one history entry; searching for cat again did not add a
                // duplicate.
                Assert.Equal(new object[] { "cat" }, find.Items.Cast<object>());
                Assert.Equal(new object[] { "dog" }, with.Items.Cast<object>());

                find.Text = "zebra";
                Click(replace, "Bt_NextReplace");
                // A failed search shows a message box, yet zebra still goes to the top of the find
                // history.
                Assert.Equal("Can not find the Text", App.Messages.Last());
                Assert.Equal("zebra", find.Items[0]);

                Message escape = Message.Create(replace.Handle, 0x0100, (IntPtr)(int)Keys.Escape, IntPtr.Zero);
                object closeHotkey = App.Field(replace, "CloseHotkey");
                // Escape through the close hotkey's filter disposes the dialog instead of hiding
                // it.
                App.Call(closeHotkey.GetType(), closeHotkey, "PreFilterMessage", escape);
                Assert.True(replace.IsDisposed);
                App.Menu("Edit", "Replace...").PerformClick();
                FormReplace reopened = Application.OpenForms.OfType<FormReplace>().Single();
                Assert.NotSame(replace, reopened);
                // The reopened dialog is a new instance but keeps the history, newest first, so it
                // lives outside the form.
                Assert.Equal(new object[] { "zebra", "cat" }, ((ComboBox)App.Field(reopened, "Cbx_Finds")).Items.Cast<object>());
                Assert.Equal(new object[] { "dog" }, ((ComboBox)App.Field(reopened, "Cbx_replace")).Items.Cast<object>());
                Click(reopened, "Bt_End");
                Assert.True(reopened.IsDisposed);
            });
        }
    }
}
