/*
 * Handlers that the editor UI calls, routing each event to the shared Program.ceo parts: Config,
 * Editor, Transport and FormMain. Region saves check the page lock, ask before overriding a lock
 * held by someone else, then save and refresh the view. Viewing methods build index.php?owpn= URLs
 * from the site URL and the current node and open them either in the embedded split browser or in
 * the system browser on a worker thread. Help lookups go to a local help file or a Google search.
 * Clearing private data deletes the stored login hashes and the editor ID, then reloads the home
 * page using the new ID.
 */
using Ozeki;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static Ozeki.OzCommonStrings;

namespace WebofficeNet
{
    public class OzEventDispatcher
    {
        public void onCodelibHome()
        {
            string TargetUrl = CodelibHome;
            // GetRandomFileName gives a name such as "abcdefgh.ijk". The text from the dot onward
            // is cut off, leaving "abcdefgh", which is sent as the noCache value so each load gets
            // a different URL.
            string rndstr = Path.GetRandomFileName();
            rndstr = rndstr.Remove(rndstr.IndexOf("."));
            TargetUrl = TargetUrl + "&brws=" + Program.ceo.EditorID + "&session=" + Program.ceo.EditorID + "&setVersion=" + Program.ceo.Version + "&noCache=" + rndstr;
            Program.ceo.FormMain.BrowserShowFullScreen(TargetUrl);
        }
        public void onCodeLib()
        {
            string TargetUrl = "http://www.codelib.vendor.example/index.php";
            Program.ceo.FormMain.BrowserNavigateSplitt(TargetUrl);
        }
        public const string CodelibHome = "http://www.vendor.example/index.php?owpn=251";
        public static void AddSiteToCodeLib(string siteURL)
        {
            Program.ceo.FormMain.SetStatusBar(siteURL);
            // The site URL is URL-encoded with the form's encoding because it is nested inside a
            // query parameter. The server reply in result_data is not used.
            string TargetUrl = CodelibHome + "&mode=addSite&browsermode=edit&session=" + Program.ceo.EditorID + "&sessionurl=" + UrlEncode(siteURL, OzFormMain.Encoding);
            string result_data;
            OzWebofficeTransport.PostMessage(TargetUrl, out result_data, "");
        }
        public void onEncodingChanged(string webSiteUrl, System.Text.Encoding encoding)
        {
            Program.ceo.Config.SetEncoding(webSiteUrl, encoding);
        }

        public void onForgetLoginDetails()
        {
            Program.ceo.Config.DelAllLoginhash();
        }

        public void onSelectedNode(int nodeId)
        {
            Program.ceo.Editor.FillRegionsList(nodeId, true);
        }

        public void onSelectionRegion(int nodeId, ozRegionItem regionItem)
        {
            Program.ceo.Editor.FillRegionsText(nodeId, regionItem);
        }

        public void onNodeMoveUp(int selectedNodeId)
        {
            Program.ceo.Editor.NodeMoveUp(selectedNodeId);
        }

        public void onNodeMoveDown(int selectedNodeId)
        {
            Program.ceo.Editor.NodeMoveDown(selectedNodeId);
        }

        public void onNodeMove(int parentId, int childId)
        {
            Program.ceo.Editor.NodeMove(parentId, childId);
        }

        public void onVisibleTreeViewContextMenu(TreeNode currentNode, Point Position)
        {
            // The node id is the part of the node text after its last dot, so "Home.12" gives 12.
            // Text without a numeric last part makes int.Parse throw.
            Program.ceo.TreeViewContextControl.Show(Program.ceo.Editor.SiteURL, int.Parse(currentNode.Text.Split('.').Last()), currentNode, Position);
        }

        public void onSaveRegion(int nodeId, ozRegionItem regionItem, string regionBody)
        {
            // The lock decision below reads FormMain.IsLocked and Locker after this call, not a
            // return value.
            Program.ceo.Transport.IsPagePartLocked(Program.ceo.Editor.SiteURL, nodeId, regionItem.Name);
            if (Program.ceo.FormMain.IsLocked && Program.ceo.FormMain.Locker != "")
            {
                string message = "This page is locked by " + Program.ceo.FormMain.Locker + ". Are you sure you want to override it?";
                // Choosing Cancel leaves before the wait cursor or any save, so nothing changes.
                if (MessageBox.Show(message, "Site lock warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    return;
            }
            onWaitStart();
            // The save, the region refill and the tab image update all run between RemoveEvent and
            // the matching AddEvent below.
            Program.ceo.FormMain.RemoveEvent();
            Program.ceo.Editor.SaveRegion(regionBody);
            // After saving the Template region, the region list is rebuilt (with false, unlike
            // onSelectedNode) and the same region is selected again.
            if (regionItem.Name.Equals("Template"))
            {
                Program.ceo.Editor.FillRegionsList(nodeId, false);
                Program.ceo.FormMain.SelectionRegionName(nodeId, regionItem.Name);
            }
            // The tab image state follows the content: an empty or null body turns it off, and any
            // text turns it on.
            if (String.IsNullOrEmpty(regionBody))
            {
                Program.ceo.FormMain.DeActivTabImage();
            }
            else
            {
                Program.ceo.FormMain.ActivTabImage();
            }
            Program.ceo.FormMain.AddEvent();
            // The refresh handler is called directly with null sender and arguments.
            Program.ceo.FormMain.Bt_WebsiteRefresh_Click(null, null);
        }

        public void onDelPagePartLock(int nodeId, string name)
        {
            Program.ceo.Transport.DelPagePartLock(Program.ceo.Editor.SiteURL, nodeId, name);
        }

        public void onSaveAndViewRegion(int nodeId, ozRegionItem regionItem, string regionBody)
        {
            onSaveRegion(nodeId, regionItem, regionBody);
            System.Threading.Thread t = new System.Threading.Thread(BrowserStart);
            // The page opened is Editor.currentNodeId, not the nodeId argument. The browser is
            // started on its own thread so the UI thread does not wait for the process to launch.
            t.Start(Program.ceo.Editor.SiteURL + "index.php?owpn=" + Program.ceo.Editor.currentNodeId.ToString());
        }
        public void onSaveAndViewRegionInFastBrowser(int nodeId, ozRegionItem regionItem, string regionBody)
        {
            onSaveRegion(nodeId, regionItem, regionBody);
            Program.ceo.FormMain.BrowserNavigateSplitt(Program.ceo.Editor.SiteURL);
        }

        public void onFindatNet(string url)
        {
            Program.ceo.FormMain.BrowserNavigateSplitt(url);
        }

        public void onWebsiteClose()
        {
            Program.ceo.FormMain.CodeEditorShowFullScreen();
        }

        public void onFindInLocalHelp(string ManualName, string parameter = null)
        {
            string fname = Path.Combine("Resources", ManualName);
            // The existence check uses the relative path, and the help call uses the full path;
            // both resolve against the current directory.
            string fpath = Path.GetFullPath(fname);
            if (File.Exists(fname))
            {
                if (parameter != null)
                    Help.ShowHelp(Program.ceo.FormMain.Editor, "file://" + fpath, HelpNavigator.Find, parameter);
                else
                    Help.ShowHelp(Program.ceo.FormMain.Editor, "file://" + fpath);
            }
            else
            {
                MessageBox.Show("File not found!");
            }
        }
        public void onFindInGoogleHelp(string param)
        {
            // The search text is escaped so spaces and '&' stay inside the q parameter.
            Process.Start("http://www.google.com/search?&q=" + Uri.EscapeDataString(param));
        }
        public void onFindInGoogleHelpInFastBrowser(string param)
        {
            Program.ceo.FormMain.BrowserNavigateSplitt("http://www.google.com/search?&q=" + Uri.EscapeDataString(param));
        }

        public void onOpenBrowser(string siteURL)
        {
            Thread t = new Thread(BrowserStart);
            t.Start(siteURL + "index.php?owpn=" + Program.ceo.Editor.currentNodeId.ToString());
        }

        public void onOpenBrowserVerify(string siteURL)
        {
            Thread t = new Thread(BrowserStart);
            // Verification always opens owpn=100 and passes the current node as the page
            // parameter.
            t.Start(siteURL + "index.php?owpn=100&page=" + Program.ceo.Editor.currentNodeId.ToString());
        }

        private void BrowserStart(object o)
        {
            Process BrowserProcess = new Process();
            // The URL is used as the file name, so the system opens it with whatever program
            // handles it. If the start fails, an error box is shown instead of an exception being
            // raised.
            BrowserProcess.StartInfo.FileName = (string)o;
            try
            {
                BrowserProcess.Start();
            }
            catch (Exception)
            {
                MessageBox.Show("Your computer is not configured as your default browser.", "Default browser", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        internal void onWaitStop()
        {
            Program.ceo.FormMain.Cursor = Cursors.Default;
        }

        internal void onWaitStart()
        {
            Program.ceo.FormMain.Cursor = Cursors.WaitCursor;
        }

        public void onClearPrivateData()
        {
            Program.ceo.Config.DelAllLoginhash();
            // The order matters: the ID is read back only after the reset, so EditorID holds the
            // new value before onCodelibHome puts it in the URL.
            Program.ceo.Config.ResetEditorId();
            Program.ceo.EditorID = Program.ceo.Config.ReadEditorId();
            onCodelibHome();
        }
    }
}
