using System.Drawing;
using System.Windows.Forms;

namespace WebofficeNet.MessageWindows
{
    /// <summary>
    /// Shown while a long job (an upload) runs; the job closes it.
    /// </summary>
    public class FormPleaseWait : Form
    {
        public FormPleaseWait()
        {
            Text = "Please wait";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(260, 70);
            Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }

    /// <summary>
    /// An OK / Cancel dialog around one text box.
    /// </summary>
    public class FormNewFile : Form
    {
        public TextBox textBox1 = new TextBox();

        public FormNewFile() : this("New file", "File name:", "")
        {
        }

        public FormNewFile(string title, string label, string text)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(320, 90);
            Controls.Add(new Label { Text = label, Location = new Point(10, 12), AutoSize = true });
            textBox1.Text = text;
            textBox1.SetBounds(100, 10, 210, 24);
            Controls.Add(textBox1);
            AddButtons(this, "OK", 50);
        }

        /// <summary>
        /// The OK (accept) and Cancel buttons of a small dialog, at the right, y from the top.
        /// </summary>
        public static void AddButtons(Form form, string okText, int y)
        {
            Button ok = new Button { Text = okText, DialogResult = DialogResult.OK, Location = new Point(form.ClientSize.Width - 170, y) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(form.ClientSize.Width - 85, y) };
            form.Controls.AddRange(new Control[] { ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }
    }
}
