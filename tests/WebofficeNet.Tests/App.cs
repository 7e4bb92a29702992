/*
 * Drives the program under test for every test. Boot starts it once per test process on a
 * background STA thread through Program.StartOzeki10 and waits until a start-completed handler has
 * captured the main form and started a 30 ms timer that answers modal dialogs. Run then executes
 * each test body on that UI thread, after swapping in a fresh SiteServer on a free port and, by
 * default, logging in as editor. Tests register message-box replies (Reply) and dialog handlers
 * (Answer) before the action that opens the dialog. AnswerOpenDialogs uses them up in order and
 * cancels any other modal form, which makes Run fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ozeki;
using WebofficeServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebofficeNet.Tests
{
    /// <summary>
    /// The program as it starts (Program.StartOzeki10 on a UI thread of its own), a fresh server
    /// stand-in per test, and the answers to the dialogs that the code opens.
    /// </summary>
    static class App
    {
        /// <summary>
        /// Replaced on every Run; the previous instance is stopped first, so each test starts from
        /// the server's four-page starter site.
        /// </summary>
        public static SiteServer Server;
        public static string Site;
        /// <summary>
        /// Texts of the message boxes the timer has closed, oldest first; cleared at the start of
        /// each Run and appended to the failure text.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Type names of modal forms that had no registered answer; Run asserts this is empty after
        /// the test body.
        /// </summary>
        public static readonly List<string> Unexpected = new List<string>();
        /// <summary>
        /// Results for message boxes, used in order; when the queue is empty a message box is
        /// closed with OK.
        /// </summary>
        static readonly Queue<DialogResult> replies = new Queue<DialogResult>();
        /// <summary>
        /// A list rather than a dictionary: the first entry whose type the open form is an instance
        /// of wins and is removed, so one Answer&lt;Form&gt; catches the next modal form of any
        /// type.
        /// </summary>
        static readonly List<KeyValuePair<Type, Action<Form>>> answers = new List<KeyValuePair<Type, Action<Form>>>();
        /// <summary>
        /// Set on the UI thread once start completes; Boot also uses it to see whether the program
        /// is already running.
        /// </summary>
        static OzFormMain form;
        /// <summary>
        /// Reads the private text field of MessageBox's nested MessageBoxForm type, which is how
        /// the timer records message texts.
        /// </summary>
        static readonly FieldInfo messageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        public static OzFormMain Form => form;
        public static ozCEO Ceo => Program.ceo;

        static void Boot()
        {
            // Later calls return at once, so every test in the process shares one running program
            // and one UI thread.
            if (form != null)
                return;
            // A fresh, uniquely named folder under the temp path is given to OzFileManager.DataDir
            // before the program starts.
            OzFileManager.DataDir = Path.Combine(Path.GetTempPath(), "weboffice-tests-" + Guid.NewGuid().ToString("N"));
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                // The handler is registered before StartOzeki10 so it sees the start. Its work is
                // posted to the hidden start form and runs only when the UI thread pumps messages;
                // posting it a second time from there lets messages queued before the first post
                // run before Program.MainForm is read.
                BootLoader.OnStartCompleted += (s, e) => StartApplication.Instance.BeginInvoke(new Action(() => StartApplication.Instance.BeginInvoke(new Action(() =>
                {
                    // A Windows Forms timer ticks on the UI thread, and a modal dialog's own loop
                    // keeps pumping, so dialogs are answered while the code that opened them is
                    // still waiting.
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 30 };
                    timer.Tick += (ts, te) => AnswerOpenDialogs();
                    timer.Start();
                    form = Program.MainForm;
                    ready.Set();
                }))));
                Program.StartOzeki10();
            });
            // Windows Forms, the clipboard and the common dialogs need a single-threaded
            // apartment; as a background thread it does not keep the test process alive.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Waits without a timeout until the posted work calls ready.Set.
            ready.WaitOne();
        }

        static void AnswerOpenDialogs()
        {
            // The open forms are copied first because closing a dialog changes
            // Application.OpenForms during the loop.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            {
                // Modeless windows such as the attachments window are left for the tests to drive
                // themselves.
                if (!open.Visible || !open.Modal)
                    continue;
                if (open.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add((string)messageText.GetValue(open));
                    open.DialogResult = replies.Count > 0 ? replies.Dequeue() : DialogResult.OK;
                    continue;
                }
                // Checked in registration order, so a handler for Form placed ahead of a more
                // specific one takes that dialog too.
                int at = answers.FindIndex(a => a.Key.IsInstanceOfType(open));
                if (at >= 0)
                {
                    Action<Form> answer = answers[at].Value;
                    answers.RemoveAt(at);
                    // The handler must set DialogResult or close the form itself; otherwise a
                    // later tick finds no handler left and cancels the form as unexpected.
                    answer(open);
                }
                else if (open.GetType().Name != "FormPleaseWait")
                {
                    Unexpected.Add(open.GetType().Name);
                    // Cancelling lets the code under test go on instead of blocking the UI thread
                    // for good.
                    open.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Runs the test's code on the program's UI thread, with a fresh site server.
        /// </summary>
        public static void Run(Action test, bool openSite = true)
        {
            Boot();
            Exception failure = null;
            // Invoke blocks the test thread until the body has run on the UI thread. The exception
            // is caught there and rethrown here, with the message box texts and the debug form's
            // log added.
            form.Invoke(new Action(() =>
            {
                try
                {
                    // All this state is static and shared across tests, so it is reset before each
                    // one.
                    Messages.Clear();
                    Unexpected.Clear();
                    replies.Clear();
                    answers.Clear();
                    Server?.Stop();
                    int port = FreePort();
                    // editor/secret is the login OpenSite uses by default; other/pw is the account
                    // used by Other.
                    Server = new SiteServer(port, new Dictionary<string, string> { { "editor", "secret" }, { "other", "pw" } });
                    Server.Start();
                    Site = "http://127.0.0.1:" + port + "/";
                    if (openSite)
                        OpenSite("editor", "secret");
                    test();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            }));
            if (failure != null)
                throw new Exception(failure.Message + "\nMessages: " + string.Join(" | ", Messages) + "\nLog: " + Ceo.FormDebug?.Log, failure);
            // Runs even when the body passed, so a dialog that nobody expected fails the test.
            Assert.Empty(Unexpected);
        }

        static int FreePort()
        {
            // Binding port 0 makes the system choose a free loopback port. It is released at once
            // so SiteServer can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void Answer<T>(Action<T> answer) where T : Form
        {
            answers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => answer((T)f)));
        }

        public static void Reply(DialogResult result)
        {
            replies.Enqueue(result);
        }

        /// <summary>
        /// Types the site into the URL box and presses Go, answering the login dialog.
        /// </summary>
        public static void OpenSite(string user, string password, string site = null)
        {
            // The answer goes in before the click, because the login dialog opens modally inside
            // Go's click handler and PerformClick returns only after it closes.
            Answer<FormLogin>(login =>
            {
                login.TextBoxUser.Text = user;
                login.TextBoxPassword.Text = password;
                login.DialogResult = DialogResult.OK;
            });
            form.ComboBox_urls.Text = (site ?? Site).Replace("http://", "");
            form.Bt_Go.PerformClick();
        }

        public static TreeNode Node(int id)
        {
            // Searches each root's subtree with FindNode by the id's text and returns the first
            // match; First throws when no node has that id.
            return form.treeViewSiteMap.Nodes.Cast<TreeNode>().Select(n => form.FindNode(n, id.ToString())).First(n => n != null);
        }

        /// <summary>
        /// Opens a page by clicking it in the tree.
        /// </summary>
        public static void OpenPage(int id)
        {
            form.treeViewSiteMap.SelectedNode = Node(id);
        }

        public static void SelectTab(string region)
        {
            form.TC_CodeEditors.SelectedTab = form.TC_CodeEditors.TabPages.Cast<TabPage>().First(t => t.Text == region);
        }

        public static ToolStripMenuItem Menu(string menu, string item)
        {
            ToolStripMenuItem top = form.menuStrip1.Items.Cast<ToolStripMenuItem>().First(m => m.Text == menu);
            // Items are matched by their visible text; OfType skips separators. First throws when
            // the menu or item is missing.
            return top.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == item);
        }

        public static object Field(object target, string name)
        {
            // GetField returns null for an unknown name, and GetValue then throws.
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(target);
        }

        public static object Call(Type type, object target, string name, params object[] args)
        {
            // Pass null as target for a static method. GetMethod throws if the name is overloaded.
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>
        /// Pumps the UI thread's messages until done is true (or five seconds pass).
        /// </summary>
        public static void WaitFor(Func<bool> done)
        {
            // The test runs on the UI thread, so DoEvents is what lets posted work and finished
            // downloads be handled while waiting. The final assertion fails after five seconds.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// A second browser session on the site, as user other, with its own cookie.
        /// </summary>
        public static string Other(string mode, int node, string extra = "")
        {
            using (CookieWebClient client = new CookieWebClient())
            {
                string url = Site + "index.php";
                // Logs in as other with the same hashes the server checks: MD5 of the name, MD5 of
                // name, password and "ozeki", and SHA-512 of the password. The page number is not
                // read for editor_auth.
                client.UploadString(url, "ow_e=1&ow_page_number=-2&ow_view_mode=editor_auth&usrck=usrck3&loginhash=" + SiteServer.Md5("otherpwozeki") + "&useridhash=" + SiteServer.Md5("other") + "&userpwhash=" + SiteServer.Sha512("pw") + "&body=");
                string body = client.UploadString(url, "ow_e=1&ow_page_number=" + node + "&ow_view_mode=" + mode + extra + "&body=");
                // The LockUser header is put ahead of the body, so a test can see from one string
                // which user holds a lock the second session asked for.
                return "LockUser: " + client.ResponseHeaders["LockUser"] + "\n" + body;
            }
        }

        /// <summary>
        /// A WebClient keeps no cookies between requests; one shared container carries the session
        /// cookie from the login request to the next one.
        /// </summary>
        class CookieWebClient : WebClient
        {
            readonly CookieContainer cookies = new CookieContainer();

            protected override WebRequest GetWebRequest(Uri address)
            {
                HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
                request.CookieContainer = cookies;
                return request;
            }
        }
    }
}
