/*
 * Drives the program's main window end to end. Each test hands a callback to App.Run and then acts
 * through the same controls, menus, key handlers and tree events a user would reach. Dialogs are
 * answered by queuing a reply with App.Reply or App.Answer before the action that shows them.
 * Shown messages are read back from App.Messages, and saved regions are checked on
 * App.Server.Pages. The static OzFormMain.Encoding outlives a run, so the test that changes it
 * sets it back itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ozeki;
using Xunit;

namespace WebofficeNet.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Shorthand for the main form exposed by App.Form. It is read again on each access, so it
        /// follows the form of the current run.
        /// </summary>
        static OzFormMain F => App.Form;

        [Fact]
        public void StartShowsTheMainWindowWithTheProductLabel()
        {
            App.Run(() =>
            {
                Assert.Same(Program.MainForm, App.Ceo.FormMain);
                Assert.True(F.Visible);
                Assert.Equal("SelmeLia.Net - " + App.Site, F.Text);
                Assert.NotNull(App.Ceo.EditorID);
                // The editor ID held in memory must match the one the configuration persists.
                Assert.Equal(App.Ceo.EditorID, App.Ceo.Config.ReadEditorId());

                // The log is opened and closed, then written to and entered again. No assertion
                // follows, so the test passes as long as logging after Close does not throw.
                Logger.Open(Path.Combine(Path.GetTempPath(), "weboffice-test-log.txt"));
                Logger.Close();
                Logger.LogInformation(1, "after the log is closed");
                Logger.EnterMethod("ProgramTests", "Start");
            });
        }

        [Fact]
        public void OpenSiteLogsInShowsTheTreeAndKeepsTheLogin()
        {
            App.Run(() =>
            {
                // The tree loaded on opening the site has a single root, labelled with the page
                // name followed by its id.
                Assert.Equal(new[] { "Home.1" }, F.treeViewSiteMap.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(App.Site, App.Ceo.Editor.SiteURL);
                Assert.Equal(App.Site, F.ComboBox_urls.Text);
                Assert.Equal(ServerVersion.v7_0, App.Ceo.ServerVersion);

                // Clearing the tree and pressing Go must load it again from the address in the URL
                // box.
                F.treeViewSiteMap.Nodes.Clear();
                F.Bt_Go.PerformClick();
                Assert.Single(F.treeViewSiteMap.Nodes);

                // Forgetting the stored login makes the next open use the given credentials. The
                // wrong password leaves the tree empty and reports a message.
                App.Menu("File", "Forget login details").PerformClick();
                F.treeViewSiteMap.Nodes.Clear();
                App.OpenSite("editor", "wrong");
                Assert.Empty(F.treeViewSiteMap.Nodes);
                Assert.Equal("Wrong user name or password.", App.Messages.Last());

                // An unreachable http address yields a message. The https attempt afterwards
                // updates the URL box, but the editor's site stays the one opened before, so a
                // failed open does not switch sites.
                App.OpenSite("editor", "secret", "http://127.0.0.1:1/");
                Assert.Equal("The site http://127.0.0.1:1/ cannot be reached.", App.Messages.Last());
                App.OpenSite("editor", "secret", "https://127.0.0.1:1/");
                Assert.Equal("https://127.0.0.1:1/", F.ComboBox_urls.Text);
                Assert.Equal(App.Site, App.Ceo.Editor.SiteURL);

                // Clearing private data must issue a new editor ID and drop the stored login hash
                // for the site.
                string id = App.Ceo.EditorID;
                App.Menu("File", "Clear private data").PerformClick();
                Assert.NotEqual(id, App.Ceo.EditorID);
                Assert.Null(App.Ceo.Config.ReadLoginhash(App.Site));
            }, openSite: true);
        }

        [Fact]
        public void OpeningAPageLoadsItsRegionsAndRecordsTheHistory()
        {
            App.Run(() =>
            {
                // Opening page 2 shows the Template tab first, then one tab per region. It also
                // highlights the page's tree node and puts the page at the top of the history.
                App.OpenPage(2);
                Assert.Equal(new[] { "Template", "content_en", "content_hu" }, F.TC_CodeEditors.TabPages.Cast<TabPage>().Select(t => t.Text));
                Assert.Equal(0, F.TC_CodeEditors.SelectedIndex);
                Assert.True(F._panelEditor.Visible);
                Assert.Equal("2", F.textBoxPageNumber.Text);
                Assert.Equal(System.Drawing.SystemColors.MenuHighlight, App.Node(2).BackColor);
                Assert.Equal("About.2", F.listBoxHistory.Items[0]);

                // The page number box navigates by id. An unknown id (99), or text that is not a
                // number (x, sent through the Enter key handler with a null sender), restores the
                // box to the current page, 4.
                F.textBoxPageNumber.Text = "4";
                F.ButtonPageNumberGo.PerformClick();
                Assert.Equal(4, App.Ceo.Editor.currentNodeId);
                Assert.Equal(new[] { "Widgets.4", "About.2" }, F.listBoxHistory.Items.Cast<string>());
                F.textBoxPageNumber.Text = "99";
                F.ButtonPageNumberGo.PerformClick();
                Assert.Equal("4", F.textBoxPageNumber.Text);
                F.textBoxPageNumber.Text = "x";
                OzFormActions.TextBoxPageNumber_KeyDown(null, new KeyEventArgs(Keys.Return));
                Assert.Equal("4", F.textBoxPageNumber.Text);

                // A history entry's text alone is enough to reopen its page, since openNode
                // receives the item string.
                F.listBoxHistory.SelectedIndex = 1;
                OzFormActions.openNode((string)F.listBoxHistory.SelectedItem);
                Assert.Equal(2, App.Ceo.Editor.currentNodeId);

                // After the history is cleared, Go reloads and the list is expected to hold the
                // current page, About.2, first.
                F.listBoxHistory.Items.Clear();
                F.Bt_Go.PerformClick();
                Assert.Equal(new[] { "About.2", "Widgets.4" }, F.listBoxHistory.Items.Cast<string>());
            });
        }

        [Fact]
        public void RegionTabsLoadOwnInheritedAndOtherLanguageText()
        {
            App.Run(() =>
            {
                // Page 3's template is shown in the label panel while the editor stays hidden.
                // Copy puts that text into the editor and shows it.
                App.OpenPage(3);
                Assert.True(F._panelEditor.Visible);
                Assert.False(F.Editor.Visible);
                Assert.Equal("<html><body>{content_en}</body></html>", F._panelLabell.Text);
                F.Bt_Copy_Click(null, EventArgs.Empty);
                Assert.True(F.Editor.Visible);
                Assert.Equal("<html><body>{content_en}</body></html>", F.Editor.Text);

                // Setting InitialText to the editor's text lets the tab switch below go ahead with
                // no reply queued.
                F.InitialText = F.Editor.Text;
                App.SelectTab("content_en");
                Assert.Equal("<p>Our products</p>", F.Editor.Text);
                Assert.Equal("content_en", F.CurrentRegionItem.Name);
                // The region tab offers one button per language, sorted here so the assertion does
                // not depend on control order. Clicking hu selects the content_hu tab.
                Assert.Equal(new[] { "hu", "en" }, F.PanelLanguages.Controls.Cast<Control>().Select(c => c.Text).OrderByDescending(t => t));
                ((Button)F.PanelLanguages.Controls.Cast<Control>().First(c => c.Text == "hu")).PerformClick();
                Assert.Equal("content_hu", F.TC_CodeEditors.SelectedTab.Text);
                Assert.True(F._panelEditor.Visible);
                // The Template tab carries no language buttons.
                App.SelectTab("Template");
                Assert.Empty(F.PanelLanguages.Controls);
            });
        }

        [Fact]
        public void SaveStoresTheRegionAndAsksOnceBeforeLeavingAChange()
        {
            App.Run(() =>
            {
                // Ctrl+S goes through the form's key handler and writes the region to the server's
                // first page, which is page 1. The tab's image index then becomes 1.
                App.OpenPage(1);
                App.SelectTab("content_en");
                F.Editor.Text = "<h1>Saved</h1>";
                F.FormMain_KeyDown(F, new KeyEventArgs(Keys.Control | Keys.S));
                Assert.Equal("<h1>Saved</h1>", App.Server.Pages[0].Regions["content_en"]);
                Assert.Equal(1, F.TC_CodeEditors.SelectedTab.ImageIndex);

                // Each answer is queued before the action that prompts. Yes saves the emptied
                // region before switching tabs, Cancel keeps page 1 open, and No drops the change
                // and moves to page 2. These three prompts give the three messages starting with
                // "The region".
                F.Editor.Text = "";
                App.Reply(DialogResult.Yes);
                App.SelectTab("content_hu");
                Assert.Equal("", App.Server.Pages[0].Regions["content_en"]);
                Assert.Equal("content_hu", F.TC_CodeEditors.SelectedTab.Text);

                F.Editor.Text = "changed";
                App.Reply(DialogResult.Cancel);
                App.OpenPage(2);
                Assert.Equal(1, App.Ceo.Editor.currentNodeId);
                App.Reply(DialogResult.No);
                App.OpenPage(2);
                Assert.Equal(2, App.Ceo.Editor.currentNodeId);
                Assert.Equal(3, App.Messages.Count(m => m.StartsWith("The region")));

                // Another user takes the lock on page 1's Template region, and opening the page
                // reports it. Saving then asks to override: Cancel leaves the server text
                // unchanged, while OK overwrites it with "mine".
                App.Other("GetPGPartLock", 1, "&ow_region=Template");
                App.OpenPage(1);
                Assert.StartsWith("This page is locked and being edited by: other.", App.Messages.Last());
                F.Editor.Text = "mine";
                App.Reply(DialogResult.Cancel);
                F.Bt_Save.PerformClick();
                Assert.Equal("This page is locked by other. Are you sure you want to override it?", App.Messages.Last());
                Assert.Equal("<html><body>{content_en}</body></html>", App.Server.Pages[0].Regions["Template"]);
                App.Reply(DialogResult.OK);
                F.Bt_Save.PerformClick();
                Assert.Equal("mine", App.Server.Pages[0].Regions["Template"]);
            });
        }

        [Fact]
        public void TreeContextMenuAndDragMovePages()
        {
            App.Run(() =>
            {
                // Node 1 is expanded so its children exist. The context menu for node 2 is opened
                // through the event dispatcher, and Move down then Move up swap it with Products.3
                // while the parent stays expanded.
                App.Node(1).Expand();
                App.Ceo.EventDispatcher.onVisibleTreeViewContextMenu(App.Node(2), new System.Drawing.Point(5, 5));
                F.TreeViewContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Move down").PerformClick();
                Assert.Equal(new[] { "Products.3", "About.2" }, F.treeViewSiteMap.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.True(F.treeViewSiteMap.Nodes[0].IsExpanded);
                App.Ceo.EventDispatcher.onVisibleTreeViewContextMenu(App.Node(2), new System.Drawing.Point(5, 5));
                F.TreeViewContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Move up").PerformClick();
                Assert.Equal(new[] { "About.2", "Products.3" }, F.treeViewSiteMap.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // onNodeMove(2, 3) puts page 3 under page 2 as its first child.
                App.Ceo.EventDispatcher.onNodeMove(2, 3);
                Assert.Equal("Products.3", App.Node(2).Nodes[0].Text);
            });
        }

        [Fact]
        public void BrowserPanelEncodingAndDebugWindow()
        {
            App.Run(() =>
            {
                App.OpenPage(1);
                // Split view shows the browser panel beside the editor.
                App.Menu("View", "Split view").PerformClick();
                Assert.True(F.IsSplitBrowser);
                Assert.False(F.splitContainerEditorBrowser.Panel2Collapsed);
                // ModifyDocumentText puts a base tag with the site address inside an existing
                // head, and in front of markup that has no head, so relative links in the preview
                // resolve against the site.
                Assert.Equal("<html><head><base href=\"" + App.Site + "\"></head><body>x</body></html>", F.ModifyDocumentText("<html><head></head><body>x</body></html>"));
                Assert.Equal("<base href=\"" + App.Site + "\"><p>x</p>", F.ModifyDocumentText("<p>x</p>"));
                // Full screen collapses the editor panel. Back to the editor clears all three view
                // flags and collapses the browser panel again.
                App.Menu("View", "Browser full screen").PerformClick();
                Assert.True(F.IsBrowserFullScreen);
                Assert.True(F.splitContainerEditorBrowser.Panel1Collapsed);
                App.Menu("View", "Codelib").PerformClick();
                Assert.True(F.IsCodeLib);
                App.Menu("View", "Back to the editor").PerformClick();
                Assert.False(F.IsSplitBrowser || F.IsBrowserFullScreen || F.IsCodeLib);
                Assert.True(F.splitContainerEditorBrowser.Panel2Collapsed);

                // The chosen encoding is stored per site in the configuration.
                App.Menu("File", "Encoding").DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "iso-8859-2").PerformClick();
                Assert.Equal("iso-8859-2", App.Ceo.Config.GetEncoding(App.Site).WebName);
                // The debug window's log must contain the region-list query parameter from opening
                // page 1.
                App.Menu("File", "Debug window").PerformClick();
                Assert.True(App.Ceo.FormDebug.Visible);
                Assert.Contains("ow_view_mode=region_list", App.Ceo.FormDebug.Log);
                App.Ceo.FormDebug.Close();
                Assert.False(App.Ceo.FormDebug.Visible);
                // OzFormMain.Encoding is static, so it is set back to UTF-8 to keep the menu
                // choice from reaching later tests in the same process.
                OzFormMain.Encoding = System.Text.Encoding.UTF8;
            });
        }

        [Fact]
        public void HistoryKeepsTheNewestFirstWithoutDuplicatesUpTo52()
        {
            App.Run(() =>
            {
                // addToHistory is called by name with no instance. Sixty entries, P.0 to P.59,
                // leave 52 with the newest first, so P.0 to P.7 are dropped.
                F.listBoxHistory.Items.Clear();
                for (int i = 0; i < 60; i++)
                    App.Call(typeof(OzFormActions), null, "addToHistory", "P." + i);
                Assert.Equal(52, F.listBoxHistory.Items.Count);
                Assert.Equal("P.59", F.listBoxHistory.Items[0]);
                // Adding P.55 again moves it to the front instead of duplicating it, so P.54 now
                // follows P.56. Adding the entry already at the front leaves the order unchanged.
                App.Call(typeof(OzFormActions), null, "addToHistory", "P.55");
                Assert.Equal(new[] { "P.55", "P.59", "P.58", "P.57", "P.56", "P.54" }, F.listBoxHistory.Items.Cast<string>().Take(6));
                App.Call(typeof(OzFormActions), null, "addToHistory", "P.55");
                Assert.Equal("P.59", F.listBoxHistory.Items[1]);
            });
        }

        [Fact]
        public void QueryStringsAndOzekiLinks()
        {
            // Parsing keeps the first value of a repeated key, so a stays 1. It splits each pair
            // only at its first "=", decodes %20, and gives a key without "=" an empty value.
            Dictionary<string, string> query = OzFormActions.QueryStringParse("?a=1&b=x%20y=z&c&a=2");
            Assert.Equal("1", query["a"]);
            Assert.Equal("x y=z", query["b"]);
            Assert.Equal("", query["c"]);

            App.Run(() =>
            {
                // A delete-site link drops the stored login for the site given in delUrl and lets
                // the navigation go ahead.
                WebBrowserNavigatingEventArgs navigate = new WebBrowserNavigatingEventArgs(new Uri("http://www.vendor.example/index.php?mode=delSite&delUrl=" + Uri.EscapeDataString(App.Site)), "");
                OzFormActions.WebBrowser1_Navigating(null, navigate);
                Assert.False(navigate.Cancel);
                Assert.Null(App.Ceo.Config.ReadLoginhash(App.Site));

                // The login dialog's answer is queued first. The editsite link is then cancelled
                // as browser navigation and instead opens the site named in editurl, which loads
                // the tree again.
                F.treeViewSiteMap.Nodes.Clear();
                App.Answer<FormLogin>(l => { l.TextBoxUser.Text = "editor"; l.TextBoxPassword.Text = "secret"; l.DialogResult = DialogResult.OK; });
                navigate = new WebBrowserNavigatingEventArgs(new Uri("http://ozeki/editsite?editurl=" + Uri.EscapeDataString(App.Site)), "");
                OzFormActions.WebBrowser1_Navigating(null, navigate);
                Assert.True(navigate.Cancel);
                Assert.Single(F.treeViewSiteMap.Nodes);
            });
        }
    }
}
