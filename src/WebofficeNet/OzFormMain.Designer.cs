namespace WebofficeNet
{
    partial class OzFormMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.ToolStripMenuItem MenuItem(string text, System.EventHandler click)
        {
            System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem(text);
            if (click != null)
                item.Click += click;
            return item;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.panelTop = new System.Windows.Forms.FlowLayoutPanel();
            this.ComboBox_urls = new System.Windows.Forms.ComboBox();
            this.Bt_Go = new System.Windows.Forms.Button();
            this.textBoxPageNumber = new System.Windows.Forms.TextBox();
            this.ButtonPageNumberGo = new System.Windows.Forms.Button();
            this.Bt_Save = new System.Windows.Forms.Button();
            this.splitContainerSitemapToEditor = new System.Windows.Forms.SplitContainer();
            this.treeViewSiteMap = new System.Windows.Forms.TreeView();
            this.listBoxHistory = new System.Windows.Forms.ListBox();
            this.splitContainerEditorBrowser = new System.Windows.Forms.SplitContainer();
            this.TC_CodeEditors = new System.Windows.Forms.TabControl();
            this.PanelLanguages = new System.Windows.Forms.FlowLayoutPanel();
            this.PanelTexteditor = new System.Windows.Forms.Panel();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.Lbl_WebBrowserStatusBar = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.TreeViewContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CodeEditorContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.imageListTabs = new System.Windows.Forms.ImageList(this.components);
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.InsertTableDialog = new WebofficeNet.UserControls.InsertTableDialog();
            this._panelEditor = new System.Windows.Forms.Panel();
            this._panelLabell = new System.Windows.Forms.Label();
            this.Tsmi_HelpPHP = MenuItem("PHP manual", (s, e) => Program.ceo.EventDispatcher.onFindInLocalHelp("php_manual_en.chm", Editor.SelectedText));
            this.Tsmi_HelpHTML = MenuItem("HTML manual", (s, e) => Program.ceo.EventDispatcher.onFindInLocalHelp("html_manual.chm", Editor.SelectedText));
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.Tsmi_Save = MenuItem("Save", (s, e) => SaveCurrentRegion());
            this.Tsmi_Save.ShortcutKeyDisplayString = "Ctrl+S";
            this.splitContainerSitemapToEditor.Panel1.SuspendLayout();
            this.splitContainerSitemapToEditor.Panel2.SuspendLayout();
            this.splitContainerSitemapToEditor.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            System.Windows.Forms.ToolStripMenuItem encoding = MenuItem("Encoding", null);
            foreach (string name in new[] { "utf-8", "iso-8859-2", "windows-1250", "iso-8859-1" })
            {
                string webName = name;
                encoding.DropDownItems.Add(MenuItem(name, (s, e) => Tsmi_Encoding_Click(webName)));
            }
            System.Windows.Forms.ToolStripMenuItem file = MenuItem("File", null);
            file.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                MenuItem("Attachments...", (s, e) => ShowAttachments()),
                MenuItem("Debug window", (s, e) => Program.ceo.FormDebug.Show()),
                encoding,
                MenuItem("Forget login details", (s, e) => Program.ceo.EventDispatcher.onForgetLoginDetails()),
                MenuItem("Clear private data", (s, e) => Program.ceo.EventDispatcher.onClearPrivateData()),
                new System.Windows.Forms.ToolStripSeparator(),
                MenuItem("Exit", (s, e) => Close()) });
            System.Windows.Forms.ToolStripMenuItem edit = MenuItem("Edit", null);
            edit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.Tsmi_Save,
                MenuItem("Save and view in the browser", (s, e) => Program.ceo.EventDispatcher.onSaveAndViewRegion(SelectedNodeId, CurrentRegionItem, Editor.Text)),
                MenuItem("Save and view in the preview", (s, e) => Program.ceo.EventDispatcher.onSaveAndViewRegionInFastBrowser(SelectedNodeId, CurrentRegionItem, Editor.Text)),
                new System.Windows.Forms.ToolStripSeparator(),
                MenuItem("Replace...", (s, e) => ShowReplace()),
                MenuItem("Format code", (s, e) => Editor.FormatCode()),
                MenuItem("Insert table...", Ozeki.OzFormActions.Insert_Table_Click),
                MenuItem("Font colour...", Ozeki.OzFormActions.Tsb_ColorFont_Click),
                MenuItem("Highlight colour...", Ozeki.OzFormActions.Tsb_HighLightFont_Click),
                MenuItem("Upload file and paste...", Ozeki.OzFormActions.Upload_FileAndPaste_Click),
                MenuItem("Rename attachment...", Ozeki.OzFormActions.Rename_Attachment_Click) });
            System.Windows.Forms.ToolStripMenuItem view = MenuItem("View", null);
            view.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                MenuItem("Split view", (s, e) => SplitPreview()),
                MenuItem("Browser full screen", (s, e) => BrowserShowFullScreen(PageUrl)),
                MenuItem("Back to the editor", (s, e) => Program.ceo.EventDispatcher.onWebsiteClose()),
                MenuItem("Refresh", Bt_WebsiteRefresh_Click),
                MenuItem("Open in the default browser", (s, e) => Program.ceo.EventDispatcher.onOpenBrowser(Program.ceo.Editor.SiteURL)),
                MenuItem("Verify", (s, e) => Program.ceo.EventDispatcher.onOpenBrowserVerify(Program.ceo.Editor.SiteURL)),
                MenuItem("Codelib home", (s, e) => Program.ceo.EventDispatcher.onCodelibHome()),
                MenuItem("Codelib", (s, e) => Program.ceo.EventDispatcher.onCodeLib()) });
            System.Windows.Forms.ToolStripMenuItem help = MenuItem("Help", null);
            help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.Tsmi_HelpPHP,
                this.Tsmi_HelpHTML,
                this.toolStripSeparator6,
                MenuItem("Search Google", (s, e) => Program.ceo.EventDispatcher.onFindInGoogleHelp(Editor.SelectedText)),
                MenuItem("Search Google in the preview", (s, e) => Program.ceo.EventDispatcher.onFindInGoogleHelpInFastBrowser(Editor.SelectedText)),
                MenuItem("Open the selected address in the preview", (s, e) => Program.ceo.EventDispatcher.onFindatNet(Editor.SelectedText)) });
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { file, edit, view, help });
            //
            // panelTop
            //
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Height = 32;
            this.ComboBox_urls.Width = 320;
            this.ComboBox_urls.KeyDown += (s, e) => { if (e.KeyCode == System.Windows.Forms.Keys.Return) Ozeki.OzFormActions.GoButton_Click(s, e); };
            this.Bt_Go.Text = "Go";
            this.Bt_Go.Click += Ozeki.OzFormActions.GoButton_Click;
            this.textBoxPageNumber.Width = 60;
            this.textBoxPageNumber.KeyDown += Ozeki.OzFormActions.TextBoxPageNumber_KeyDown;
            this.ButtonPageNumberGo.Text = "Go";
            this.ButtonPageNumberGo.Click += Ozeki.OzFormActions.ButtonPageNumberGo_Click_1;
            this.Bt_Save.Text = "Save";
            this.Bt_Save.Click += (s, e) => SaveCurrentRegion();
            this.panelTop.Controls.AddRange(new System.Windows.Forms.Control[] {
                new System.Windows.Forms.Label { Text = "Site:", AutoSize = true, Margin = new System.Windows.Forms.Padding(3, 8, 0, 0) },
                this.ComboBox_urls, this.Bt_Go,
                new System.Windows.Forms.Label { Text = "Page:", AutoSize = true, Margin = new System.Windows.Forms.Padding(12, 8, 0, 0) },
                this.textBoxPageNumber, this.ButtonPageNumberGo, this.Bt_Save });
            //
            // splitContainerSitemapToEditor
            //
            this.splitContainerSitemapToEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewSiteMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewSiteMap.HideSelection = false;
            this.treeViewSiteMap.AllowDrop = true;
            this.treeViewSiteMap.AfterSelect += this.TreeViewSiteMap_AfterSelect;
            this.treeViewSiteMap.BeforeSelect += this.TreeViewSiteMap_BeforeSelect;
            this.treeViewSiteMap.NodeMouseClick += this.TreeViewSiteMap_NodeMouseClick;
            this.treeViewSiteMap.ItemDrag += (s, e) => this.treeViewSiteMap.DoDragDrop(e.Item, System.Windows.Forms.DragDropEffects.Move);
            this.treeViewSiteMap.DragEnter += (s, e) => e.Effect = System.Windows.Forms.DragDropEffects.Move;
            this.treeViewSiteMap.DragDrop += this.TreeViewSiteMap_DragDrop;
            this.listBoxHistory.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listBoxHistory.Height = 140;
            this.listBoxHistory.DoubleClick += (s, e) => { if (listBoxHistory.SelectedItem != null) Ozeki.OzFormActions.openNode((string)listBoxHistory.SelectedItem); };
            this.splitContainerSitemapToEditor.Panel1.Controls.Add(this.treeViewSiteMap);
            this.splitContainerSitemapToEditor.Panel1.Controls.Add(this.listBoxHistory);
            this.splitContainerSitemapToEditor.Panel2.Controls.Add(this.splitContainerEditorBrowser);
            //
            // splitContainerEditorBrowser
            //
            this.splitContainerEditorBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerEditorBrowser.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerEditorBrowser.Panel2Collapsed = true;
            this.TC_CodeEditors.Dock = System.Windows.Forms.DockStyle.Top;
            this.TC_CodeEditors.Height = 26;
            this.TC_CodeEditors.ImageList = this.imageListTabs;
            this.PanelLanguages.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelLanguages.Height = 28;
            this.PanelLanguages.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.PanelTexteditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerEditorBrowser.Panel1.Controls.Add(this.PanelTexteditor);
            this.splitContainerEditorBrowser.Panel1.Controls.Add(this.PanelLanguages);
            this.splitContainerEditorBrowser.Panel1.Controls.Add(this.TC_CodeEditors);
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Navigating += Ozeki.OzFormActions.WebBrowser1_Navigating;
            this.webBrowser1.Navigated += Ozeki.OzFormActions.WebBrowser1_Navigated;
            this.Lbl_WebBrowserStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Lbl_WebBrowserStatusBar.Visible = false;
            this.splitContainerEditorBrowser.Panel2.Controls.Add(this.webBrowser1);
            this.splitContainerEditorBrowser.Panel2.Controls.Add(this.Lbl_WebBrowserStatusBar);
            //
            // statusStrip1, context menus, images
            //
            this.statusStrip1.Items.Add(this.toolStripStatusLabel1);
            this.CodeEditorContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                MenuItem("Replace...", (s, e) => ShowReplace()),
                MenuItem("Format code", (s, e) => Editor.FormatCode()),
                MenuItem("Rename attachment...", Ozeki.OzFormActions.Rename_Attachment_Click),
                MenuItem("Search Google", (s, e) => Program.ceo.EventDispatcher.onFindInGoogleHelp(Editor.SelectedText)) });
            this.imageListTabs.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.imageListTabs.Images.Add(new System.Drawing.Bitmap(16, 16));
            //
            // OzFormMain
            //
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.splitContainerSitemapToEditor);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.statusStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "OzFormMain";
            this.Load += (s, e) => Ozeki.OzFormActions.FormLoad();
            this.FormClosing += this.OzFormMain_FormClosing;
            this.FormClosed += (s, e) => Program.MainFormStop();
            this.splitContainerSitemapToEditor.Panel1.ResumeLayout(false);
            this.splitContainerSitemapToEditor.Panel2.ResumeLayout(false);
            this.splitContainerSitemapToEditor.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.FlowLayoutPanel panelTop;
        public System.Windows.Forms.ComboBox ComboBox_urls;
        public System.Windows.Forms.Button Bt_Go;
        public System.Windows.Forms.TextBox textBoxPageNumber;
        public System.Windows.Forms.Button ButtonPageNumberGo;
        public System.Windows.Forms.Button Bt_Save;
        public System.Windows.Forms.SplitContainer splitContainerSitemapToEditor;
        public System.Windows.Forms.TreeView treeViewSiteMap;
        public System.Windows.Forms.ListBox listBoxHistory;
        public System.Windows.Forms.SplitContainer splitContainerEditorBrowser;
        public System.Windows.Forms.TabControl TC_CodeEditors;
        public System.Windows.Forms.FlowLayoutPanel PanelLanguages;
        public System.Windows.Forms.Panel PanelTexteditor;
        public System.Windows.Forms.WebBrowser webBrowser1;
        public System.Windows.Forms.Label Lbl_WebBrowserStatusBar;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        public System.Windows.Forms.ContextMenuStrip TreeViewContextMenuStrip;
        public System.Windows.Forms.ContextMenuStrip CodeEditorContextMenuStrip;
        private System.Windows.Forms.ImageList imageListTabs;
        public System.Windows.Forms.ColorDialog colorDialog1;
        public WebofficeNet.UserControls.InsertTableDialog InsertTableDialog;
        public System.Windows.Forms.Panel _panelEditor;
        public System.Windows.Forms.Label _panelLabell;
        public System.Windows.Forms.ToolStripMenuItem Tsmi_HelpPHP;
        public System.Windows.Forms.ToolStripMenuItem Tsmi_HelpHTML;
        public System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        public System.Windows.Forms.ToolStripMenuItem Tsmi_Save;
    }
}
