/*
 * Runs the editor's main window and holds the UI state that other classes reach through the static
 * Instance. That state covers the open region, its baseline text, the lock flags and the browser
 * layout. Leaving a region goes through QuestionSave, whether by tree selection, tab change or
 * closing the window. QuestionSave compares the editor text with InitialText and may save through
 * the event dispatcher. Tree and tab events are handed on to OzFormActions, and RemoveEvent and
 * AddEvent detach and reattach the tab handlers. The static Encoding chosen here is also used by
 * the transport to encode request values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using Ozeki;
using WebofficeNet.MesageWindows;
using WebofficeNet.MessageWindows;

namespace WebofficeNet
{
    /// <summary>
    /// The main window: the site's page tree and history on the left, the region tabs with the
    /// code editor (or the inherited-content panel) and the browser panel on the right.
    /// </summary>
    public partial class OzFormMain : Form
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently created main window.
        /// </summary>
        public static OzFormMain Instance;
        /// <summary>
        /// Shared text encoding: OzSiteManager replaces it from the stored site setting, and the
        /// encoding menu changes it.
        /// </summary>
        public static Encoding Encoding = Encoding.UTF8;

        public TextEditorControl Editor;
        public Dictionary<string, ozRegionItem> RegionList = new Dictionary<string, ozRegionItem>();
        public ozRegionItem CurrentRegionItem;
        public int SelectedNodeId;
        /// <summary>
        /// Baseline for change detection. QuestionSave asks only while Editor.Text differs from it,
        /// and it is reset after any answer except Cancel.
        /// </summary>
        public string InitialText = "";
        public bool IsClipboard;
        /// <summary>
        /// Cleared and then read by the transport's IsPagePartLocked; Locker holds the lock holder
        /// taken from the same reply.
        /// </summary>
        public bool IsLocked;
        public string Locker = "";
        public TreeNode _currentTreeNode;
        /// <summary>
        /// Text of the node that was current before the latest selection change, recorded by
        /// TreeViewSiteMap_BeforeSelect.
        /// </summary>
        public string PrevSelectedNodeName;
        public bool IsSplitBrowser;
        public bool IsBrowserFullScreen;
        public bool IsCodeLib;
        public Timer _timerStatusbarVisiblyFalse;
        private OzFormAttachments formAttachments;
        private FormReplace formReplace;

        public OzFormMain()
        {
            Instance = this;
            InitializeComponent();
        }

        public void SetStatusBar(string text)
        {
            // Status text may come from worker threads such as the upload thread; BeginInvoke
            // posts the change to the UI thread without waiting for it.
            if (InvokeRequired)
                BeginInvoke(new Action(() => toolStripStatusLabel1.Text = text));
            else
                toolStripStatusLabel1.Text = text;
        }

        public void RefreshFormTitle(string text)
        {
            // A null or empty text leaves only the product name in the title.
            Text = Labeling.ProductName + (string.IsNullOrEmpty(text) ? "" : " - " + text);
        }

        public void AddUrlAdress(string url)
        {
            // Keeps each address in the list only once.
            if (!ComboBox_urls.Items.Contains(url))
                ComboBox_urls.Items.Add(url);
        }

        /// <summary>
        /// Before the changed text of a region is left: Yes saves, No goes on, Cancel stops. It asks
        /// once per change.
        /// </summary>
        public bool QuestionSave()
        {
            if (Editor == null || CurrentRegionItem == null || Editor.Text == InitialText)
                return true;
            DialogResult answer = MessageBox.Show("The region " + CurrentRegionItem.Name + " has changed. Do you want to save it?", "Save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (answer == DialogResult.Cancel)
                return false;
            if (answer == DialogResult.Yes)
                Program.ceo.EventDispatcher.onSaveRegion(SelectedNodeId, CurrentRegionItem, Editor.Text);
            // Reached on both Yes and No, so after No the unsaved text stays in the editor but
            // counts as unchanged from here on.
            InitialText = Editor.Text;
            return true;
        }

        private static int NodeId(TreeNode node)
        {
            int id;
            // The id is the text after the node's last dot, so 'Home.12' gives 12; a text without
            // a numeric tail gives -1.
            return int.TryParse(node.Text.Split('.').Last(), out id) ? id : -1;
        }

        /// <summary>
        /// The node under root (or root itself) whose id is id.
        /// </summary>
        public TreeNode FindNode(TreeNode root, string id)
        {
            // Searches depth-first and checks the root before its children, so the first match in
            // that order wins.
            if (NodeId(root).ToString() == id)
                return root;
            foreach (TreeNode child in root.Nodes)
            {
                TreeNode found = FindNode(child, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public TreeNode FindTreeviewItemByName(string name)
        {
            Func<TreeNodeCollection, TreeNode> find = null;
            // The delegate must be declared before it is assigned because it calls itself. Each
            // node maps to itself or to the first match in its subtree, and FirstOrDefault stops
            // at the first non-null result.
            find = nodes => nodes.Cast<TreeNode>().Select(n => n.Text == name ? n : find(n.Nodes)).FirstOrDefault(n => n != null);
            return name == null ? null : find(treeViewSiteMap.Nodes);
        }

        /// <summary>
        /// The page commands work while a page is open.
        /// </summary>
        public void ControlButtonEnabled(object state)
        {
            // A page id above 0 counts as open. OpenSite sets the id to 0, which keeps saving
            // disabled until a page is chosen.
            bool open = Program.ceo.Editor.currentNodeId > 0;
            Bt_Save.Enabled = open;
            Tsmi_Save.Enabled = open;
        }

        public void SelectionRegionName(int nodeId, string name)
        {
            foreach (TabPage tab in TC_CodeEditors.TabPages)
            {
                if (tab.Text == name)
                {
                    TC_CodeEditors.SelectedTab = tab;
                    // RegionList must hold an entry under the tab's text, or this lookup throws.
                    CurrentRegionItem = RegionList[name];
                }
            }
        }

        public void ActivTabImage()
        {
            if (TC_CodeEditors.SelectedTab != null)
                TC_CodeEditors.SelectedTab.ImageIndex = 1;
        }

        public void DeActivTabImage()
        {
            if (TC_CodeEditors.SelectedTab != null)
                TC_CodeEditors.SelectedTab.ImageIndex = 0;
        }

        public void RemoveEvent()
        {
            TC_CodeEditors.Selected -= OzFormActions.OnTabSelected;
            TC_CodeEditors.Selecting -= TC_CodeEditors_Selecting;
        }

        public void AddEvent()
        {
            // Removing first keeps the handlers from being attached twice when AddEvent runs more
            // than once; removing a handler that is not attached does nothing.
            RemoveEvent();
            TC_CodeEditors.Selected += OzFormActions.OnTabSelected;
            TC_CodeEditors.Selecting += TC_CodeEditors_Selecting;
        }

        public void UnFreeForm()
        {
            UseWaitCursor = false;
            Cursor = Cursors.Default;
            Enabled = true;
        }

        /// <summary>
        /// The preview page made from the editor text: a base element makes its relative links
        /// point into the site.
        /// </summary>
        public string ModifyDocumentText(string text)
        {
            string baseTag = "<base href=\"" + Program.ceo.Editor.SiteURL + "\">";
            // The search ignores case, but a head tag with attributes does not match, and then the
            // base element goes in front of the whole text. For '<html><head><title>' the tag sits
            // at index 6, so the base element is inserted at 6 + 6 = 12.
            int head = text.IndexOf("<head>", StringComparison.OrdinalIgnoreCase);
            return head < 0 ? baseTag + text : text.Insert(head + 6, baseTag);
        }

        private string PageUrl
        {
            get { return Program.ceo.Editor.SiteURL + "index.php?owpn=" + Program.ceo.Editor.currentNodeId; }
        }

        private void ShowBrowser(string url, bool fullScreen)
        {
            IsBrowserFullScreen = fullScreen;
            IsSplitBrowser = !fullScreen;
            // Flags the view as code library content when the address begins with either code
            // library prefix.
            IsCodeLib = url.StartsWith(OzEventDispatcher.CodelibHome) || url.StartsWith("http://www.codelib.");
            splitContainerEditorBrowser.Panel2Collapsed = false;
            // Full screen hides the editor panel; split mode shows both panels.
            splitContainerEditorBrowser.Panel1Collapsed = fullScreen;
            webBrowser1.Navigate(url);
        }

        public void BrowserShowFullScreen(string url)
        {
            ShowBrowser(url, true);
        }

        public void BrowserNavigateSplitt(string url)
        {
            ShowBrowser(url, false);
        }

        public void CodeEditorShowFullScreen()
        {
            IsBrowserFullScreen = IsSplitBrowser = IsCodeLib = false;
            splitContainerEditorBrowser.Panel1Collapsed = false;
            splitContainerEditorBrowser.Panel2Collapsed = true;
        }

        private void SplitPreview()
        {
            // Shows the open page (index.php?owpn= followed by the node id) beside the editor,
            // then runs the refresh action with no sender or arguments.
            BrowserNavigateSplitt(PageUrl);
            Bt_WebsiteRefresh_Click(null, null);
        }

        public void Bt_WebsiteRefresh_Click(object sender, EventArgs e)
        {
            OzFormActions.Bt_WebsiteRefresh_Click(sender, e);
        }

        private void SaveCurrentRegion()
        {
            // Saves only while the editor is shown rather than the inherited-content panel;
            // InitialText is not updated here.
            if (CurrentRegionItem != null && Editor.Visible)
                Program.ceo.EventDispatcher.onSaveRegion(SelectedNodeId, CurrentRegionItem, Editor.Text);
        }

        private void Tsmi_Encoding_Click(string webName)
        {
            // GetEncoding throws for a name the platform does not know. The new encoding applies
            // to request values built from now on, and the site's stored setting changes only
            // while a site is open.
            Encoding = Encoding.GetEncoding(webName);
            if (Program.ceo.Editor.SiteURL != null)
                Program.ceo.EventDispatcher.onEncodingChanged(Program.ceo.Editor.SiteURL, Encoding);
        }

        public void ShowAttachments()
        {
            // A closed modeless form is disposed, so a new one is created in that case; otherwise
            // the existing form is shown again.
            if (formAttachments == null || formAttachments.IsDisposed)
                formAttachments = new OzFormAttachments();
            formAttachments.Show(this);
            formAttachments.GetAttachments();
        }

        public void ShowReplace()
        {
            if (formReplace == null || formReplace.IsDisposed)
                formReplace = new FormReplace { syntaxHihglighting = Editor };
            formReplace.Show(this);
        }

        public void TreeViewSiteMap_AfterSelect(object sender, TreeViewEventArgs e)
        {
            OzFormActions.AfterSelect(e.Node);
        }

        public void TreeViewSiteMap_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling the selection keeps the current node and its unsaved text.
            if (!QuestionSave())
            {
                e.Cancel = true;
                return;
            }
            // Recorded only once the change goes ahead; it is null when no node was current.
            PrevSelectedNodeName = _currentTreeNode?.Text;
        }

        private void TreeViewSiteMap_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                Program.ceo.EventDispatcher.onVisibleTreeViewContextMenu(e.Node, e.Location);
        }

        private void TreeViewSiteMap_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode moved = (TreeNode)e.Data.GetData(typeof(TreeNode));
            TreeNode target = treeViewSiteMap.GetNodeAt(treeViewSiteMap.PointToClient(new Point(e.X, e.Y)));
            // Dropping outside any node or onto the dragged node itself does nothing. Otherwise
            // the dispatcher gets the drop target's id first, then the dragged node's id.
            if (moved != null && target != null && moved != target)
                Program.ceo.EventDispatcher.onNodeMove(NodeId(target), NodeId(moved));
        }

        public void TC_CodeEditors_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Same save question as for tree selection; Cancel keeps the current tab.
            if (!QuestionSave())
                e.Cancel = true;
        }

        /// <summary>
        /// A language button selects the tab of the active region's base name in that language.
        /// </summary>
        public void BtnLangClick(object sender, EventArgs e)
        {
            string active = TC_CodeEditors.SelectedTab.Text;
            // Keeps everything up to and including the last underscore and appends the button
            // text, so tab 'main_en' with button 'de' targets 'main_de'. Without an underscore the
            // target is the button text alone. If no tab matches, the selection stays unchanged.
            string name = active.Substring(0, active.LastIndexOf('_') + 1) + ((Button)sender).Text;
            foreach (TabPage tab in TC_CodeEditors.TabPages)
                if (tab.Text == name)
                    TC_CodeEditors.SelectedTab = tab;
        }

        public void FormMain_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes the modifiers, so only Ctrl+S itself matches, not Ctrl+Shift+S.
            // Suppressing the key press keeps it from reaching the editor.
            if (e.KeyData == (Keys.Control | Keys.S))
            {
                SaveCurrentRegion();
                e.SuppressKeyPress = true;
            }
        }

        public void ActiveTextAreaControl_ShowContextMenu(object sender, MouseEventArgs e)
        {
            Program.ceo.EditorContextControl.EditorContextMenuStrip.Show(Editor.ActiveTextAreaControl.TextArea, e.Location);
        }

        public void Image_Pasted(object sender, PasteImageEventArgs e)
        {
            // Asks for a file name, proposing image.png; any answer other than OK drops the pasted
            // image.
            using (FormNewFile name = new FormNewFile("Paste image", "File name:", "image.png"))
            {
                if (name.ShowDialog(this) == DialogResult.OK)
                    OzFormActions.ImagePaste(name.textBox1.Text, e);
            }
        }

        public void l_ClickMakeEditorVisible(object sender, EventArgs e)
        {
            // Swaps the inherited-content panel for the editor.
            _panelEditor.Visible = false;
            Editor.Visible = true;
        }

        /// <summary>
        /// The inherited text becomes the page's own text in the editor.
        /// </summary>
        public void Bt_Copy_Click(object sender, EventArgs e)
        {
            // From here on, the save question applies whenever this text differs from InitialText.
            Editor.Text = _panelLabell.Text;
            l_ClickMakeEditorVisible(sender, e);
        }

        private void OzFormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel on the save question keeps the window open.
            if (!QuestionSave())
                e.Cancel = true;
        }
    }
}
