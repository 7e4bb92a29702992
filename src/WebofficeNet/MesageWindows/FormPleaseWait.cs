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
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(150, 50) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 50) };
            Controls.AddRange(new Control[] { textBox1, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
