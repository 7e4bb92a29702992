/*
 * Shows a file's text in a plain-text editor, titled with its name and path, with a Save button
 * docked below it. Save only sets DialogResult to Yes and closes, leaving the caller to read
 * EditorText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.TextEditor;

namespace WebofficeNet.MessageWindows
{
    /// <summary>
    /// Edits an attached text file; Save closes it with DialogResult.Yes and the caller uploads
    /// EditorText.
    /// </summary>
    public class FromChildEditor : Form
    {
        public string SITEURL;
        public int CURRENTNODEID;
        public string CURRENTROWTEXT;
        private readonly TextEditorControl editor = new TextEditorControl();

        public FromChildEditor(string name, string fullPath, string text)
        {
            Text = name + " - " + fullPath;
            Size = new Size(700, 500);
            editor.Dock = DockStyle.Fill;
            editor.Language = TextEditorControlBase.Lanuguage.TEXT;
            editor.Text = text;
            Button save = new Button { Text = "Save", Dock = DockStyle.Bottom };
            save.Click += Save_Click;
            // Adding the editor first gives it the lower index, so the bottom-docked button takes
            // its strip first and the editor fills the rest.
            Controls.Add(editor);
            Controls.Add(save);
        }

        public string EditorText
        {
            get { return editor.Text; }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }
    }
}
