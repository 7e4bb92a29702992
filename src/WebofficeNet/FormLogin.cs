/*
 * Builds a fixed-size login dialog, titled with the site address, with a user name box and a
 * masked password box. OK and Cancel come from FormNewFile.AddButtons, so the dialog result tells
 * the caller whether to read UserName and Password.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WebofficeNet
{
    /// <summary>
    /// Asks the user name and password for a site.
    /// </summary>
    public class FormLogin : Form
    {
        public TextBox TextBoxUser = new TextBox();
        public TextBox TextBoxPassword = new TextBox { UseSystemPasswordChar = true };

        public FormLogin(string url)
        {
            Text = "Login - " + url;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(320, 120);
            Controls.Add(new Label { Text = "User name:", Location = new Point(10, 12), AutoSize = true });
            Controls.Add(new Label { Text = "Password:", Location = new Point(10, 44), AutoSize = true });
            TextBoxUser.SetBounds(100, 10, 210, 24);
            TextBoxPassword.SetBounds(100, 42, 210, 24);
            Controls.AddRange(new Control[] { TextBoxUser, TextBoxPassword });
            // At y = 82 the buttons sit below the password box, which ends at 42 + 24 = 66, inside
            // the 120-pixel-high client area.
            MessageWindows.FormNewFile.AddButtons(this, "Login", 82);
        }

        public string UserName
        {
            get { return TextBoxUser.Text; }
        }

        public string Password
        {
            get { return TextBoxPassword.Text; }
        }
    }
}
