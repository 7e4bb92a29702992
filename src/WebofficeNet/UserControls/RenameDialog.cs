/*
 * Defines event data that carries a file's old and new name, and a rename dialog that passes its
 * title, label and starting name to FormNewFile and reads the typed name from the inherited
 * textBox1.
 */
using System;
using System.Windows.Forms;
using WebofficeNet.MessageWindows;

namespace WebofficeNet.UserControls
{
    public class FileRenamedArgs : EventArgs
    {
        public string Original;
        public string NewName;

        public FileRenamedArgs(string original, string newName)
        {
            Original = original;
            NewName = newName;
        }
    }

    /// <summary>
    /// Asks a new name for a file.
    /// </summary>
    public class RenameDialog : FormNewFile
    {
        public RenameDialog(string name) : base("Rename", "New name:", name)
        {
        }

        public string NewName
        {
            get { return textBox1.Text; }
        }
    }
}
