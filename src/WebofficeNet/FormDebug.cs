/*
 * Keeps a timestamped, read-only log of requests, headers, responses and errors in a text box that
 * fills the window. AddRequest clears Error and AddErrorResponse sets it, so Error reflects only
 * what was logged since the latest request. Add hands calls from other threads to the UI thread. A
 * close by the user hides the form, so the same instance and its log survive being reopened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebofficeNet
{
    /// <summary>
    /// The log of the requests sent to the site and its replies. Error is true when the last
    /// request failed.
    /// </summary>
    public class FormDebug : Form
    {
        private readonly TextBox log = new TextBox();
        public bool Error;

        public FormDebug()
        {
            Text = "Debug";
            Size = new Size(700, 500);
            log.Multiline = true;
            log.MaxLength = int.MaxValue;
            log.ReadOnly = true;
            log.ScrollBars = ScrollBars.Both;
            log.Dock = DockStyle.Fill;
            log.Font = new Font(FontFamily.GenericMonospace, 9);
            Controls.Add(log);
        }

        public string Log
        {
            get { return log.Text; }
        }

        private void Add(string kind, string text)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call without waiting, so a worker thread that logs is not
                // blocked by the UI thread.
                BeginInvoke(new Action(() => Add(kind, text)));
                return;
            }
            log.AppendText(DateTime.Now.ToString("HH:mm:ss") + " " + kind + ": " + text + Environment.NewLine);
        }

        public void AddRequest(string url)
        {
            Error = false;
            Add("Request", url);
        }

        public void AddHeader(string headers)
        {
            Add("Headers", headers);
        }

        public void AddResponse(string response)
        {
            Add("Response", response);
        }

        public void AddErrorResponse(string response)
        {
            Error = true;
            Add("Error", response);
        }

        /// <summary>
        /// Logs the error and tells the user.
        /// </summary>
        public void AddErrorResponseAndMessage(string message, string detail)
        {
            AddErrorResponse(message + " " + detail);
            // The detail gets its own line in the message box only when it is not empty; the log
            // joins both with a space either way.
            MessageBox.Show(message + (string.IsNullOrEmpty(detail) ? "" : "\n" + detail), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling and hiding keeps the form alive; other close reasons, such as
                // application exit, are let through.
                e.Cancel = true;
                Hide();
            }
        }
    }
}
