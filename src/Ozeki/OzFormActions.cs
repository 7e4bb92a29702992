/*
 * Static event handlers and helpers for the main editing form, all working through the form's
 * shared singleton instance and the program-wide controller object. A page number typed into the
 * box or taken from history is looked up in the sitemap tree. That opens the page, highlights it
 * and pushes it onto a per-site history list that is saved to disk. Tab selection rebuilds the
 * per-language buttons, and browser navigation handlers intercept command URLs and show link
 * tooltips. Upload handlers chain file uploads one after another through a completion event and
 * insert matching HTML snippets into the text editor that FormLoad creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Text;
using ICSharpCode.TextEditor;

using System.Windows.Forms;
using Ozeki;
using Rectangle = System.Drawing.Rectangle;
using System.Runtime.InteropServices.ComTypes;
using System.Web;
using System.Threading;

namespace Ozeki
{
	internal static class OzFormActions
	{
		/// <summary>
		/// Modal wait dialog shown during a multi-file upload; the completion handler closes it on
		/// the form's thread after the last file.
		/// </summary>
		static WebofficeNet.MessageWindows.FormPleaseWait pleaseWait;
		/// <summary>
		/// Cursor over fileNames, shared between Upload_FileAndPaste_Click and the completion
		/// handler; its Current is the file whose upload is in flight.
		/// </summary>
		static IEnumerator uploadFiles;
		static String[] fileNames;
		#region Event methods
		/*=============================================================================================*/
		#region ==================================  TAB METHODS  ============================================
		public static void OnTabSelected(Object sender, TabControlEventArgs e)
		{
			// Clears the lock flag on every tab change, even when no tab ends up selected.
			WebofficeNet.OzFormMain.Instance.IsLocked = false;
			if (WebofficeNet.OzFormMain.Instance.TC_CodeEditors.SelectedIndex != -1)
			{

				if (WebofficeNet.OzFormMain.Instance.Editor != null)
					WebofficeNet.OzFormMain.Instance.IsClipboard = false;

				// Tab captions are keys of RegionList; a caption with no entry leaves
				// CurrentRegionItem as it was, so the dispatcher below receives the previous
				// region.
				if (WebofficeNet.OzFormMain.Instance.RegionList.ContainsKey(WebofficeNet.OzFormMain.Instance.TC_CodeEditors.TabPages[WebofficeNet.OzFormMain.Instance.TC_CodeEditors.SelectedIndex].Text))
					WebofficeNet.OzFormMain.Instance.CurrentRegionItem = WebofficeNet.OzFormMain.Instance.RegionList[WebofficeNet.OzFormMain.Instance.TC_CodeEditors.TabPages[WebofficeNet.OzFormMain.Instance.TC_CodeEditors.SelectedIndex].Text];

				WebofficeNet.Program.ceo.EventDispatcher.onSelectionRegion(WebofficeNet.OzFormMain.Instance.SelectedNodeId, WebofficeNet.OzFormMain.Instance.CurrentRegionItem);
				// Runs after onSelectionRegion, so the snapshot holds the editor text as it stands
				// once that notification has been handled.
				WebofficeNet.OzFormMain.Instance.InitialText = WebofficeNet.OzFormMain.Instance.Editor.Text;
			}

			//Comprasion menu button events
			String TabActive = "SELECTED_MAIN"; // tabol csak a fuggo tabokat hasonlitjuk.
			// The fallback marker contains an underscore, so the reduction below turns it into
			// 'SELECTED'.
			if (WebofficeNet.OzFormMain.Instance.TC_CodeEditors.SelectedTab == null)
				TabActive = "SELECTED_MAIN";
			else TabActive = WebofficeNet.OzFormMain.Instance.TC_CodeEditors.SelectedTab.Text;

			// Drops only the last underscore-separated segment and keeps inner underscores:
			// 'index_main_en' becomes 'index_main'. A caption without an underscore is kept whole.
			if (TabActive.Contains("_"))
			{
				string[] SplittedTabActive = TabActive.Split('_');
				TabActive = SplittedTabActive[0];
				for (int i = 1; i < SplittedTabActive.Count() - 1; i++)
					TabActive = TabActive + "_" + SplittedTabActive[i];
			}


			string TagName;
			string Language;
			int btnOrder = 0;
			// The language buttons are rebuilt from scratch on each tab change.
			WebofficeNet.OzFormMain.Instance.PanelLanguages.Controls.Clear();

			foreach (TabPage item in WebofficeNet.OzFormMain.Instance.TC_CodeEditors.TabPages)
			{
				//Tagname elkeszitese!
				TagName = item.Text;
				// Only captions with an underscore can yield a button; the same reduction as above
				// gives TagName, and the last segment becomes the language label.
				if (TagName.Contains("_"))
				{
					string[] SplittedTagname = item.Text.Split('_');
					TagName = SplittedTagname[0];
					for (int i = 1; i < SplittedTagname.Count() - 1; i++)
						TagName = TagName + "_" + SplittedTagname[i];

					if (TagName == TabActive)
					{
						if (item.Text != TagName)
						{
							Language = SplittedTagname[SplittedTagname.Count() - 1];
							// Every tab whose base name matches the active one, the active tab
							// included, gets a right-docked button labelled with its language
							// suffix.
							Button bt = new Button();
							bt.Text = Language;
							bt.Dock = DockStyle.Right;
							// BtnLangClick receives the clicked button as sender, so the label
							// text identifies the language.
							bt.Click += WebofficeNet.OzFormMain.Instance.BtnLangClick;
							WebofficeNet.OzFormMain.Instance.PanelLanguages.Controls.Add(bt);

							btnOrder++;
						}
					}

				}

			}
		}
		#endregion
		#region ==================================  NODE GOTO METHODS  ============================================
		/// <summary>
		/// Only numeric text is passed on as a node id; anything else is logged with code 1001 and
		/// ignored.
		/// </summary>
		public static void ButtonPageNumberGo_Click_1(Object sender, EventArgs e)
		{
			int Num;
			bool isNum = int.TryParse(WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text, out Num);
			if (isNum)
				SelectedTreeViewItem(WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text);
			else WebofficeNet.Logger.LogError(1001, "Node name is not appropriate, node name: " + WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text);
		}

		/// <summary>
		/// Enter behaves like the Go button. On invalid input it also restores the box to the
		/// current node's id, which is the part after the last dot of its caption ('Home.12' gives
		/// '12').
		/// </summary>
		public static void TextBoxPageNumber_KeyDown(Object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return)
				return;

			int Num;
			bool isNum = int.TryParse(WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text, out Num);
			if (isNum)
			{
				SelectedTreeViewItem(WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text);
			}
			else
			{
				WebofficeNet.Logger.LogError(1001, "Node name is not appropriate, node name: " + WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text);


				if (WebofficeNet.OzFormMain.Instance._currentTreeNode != null)
					WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text = WebofficeNet.OzFormMain.Instance._currentTreeNode.Text.Split('.').Last();
			}

		}


		public static void SelectedTreeViewItem(String itemId)
		{
			// Searches each root's subtree with FindNode and stops at the first hit. On a miss the
			// box is reset to the editor's current node id, or emptied when that id is zero or
			// less.
			TreeNode HitnodeSearched = null;

			foreach (TreeNode rootNode in WebofficeNet.OzFormMain.Instance.treeViewSiteMap.Nodes)
			{
				HitnodeSearched = WebofficeNet.OzFormMain.Instance.FindNode(rootNode, itemId);

				if (HitnodeSearched != null)
				{
					break;
				}
			}

			if (HitnodeSearched != null)
			{
				// On a hit the tree is reset (deselected, collapsed, unchecked) before the node is
				// opened.
				WebofficeNet.OzFormMain.Instance.treeViewSiteMap.SelectedNode = null;
				WebofficeNet.OzFormMain.Instance.treeViewSiteMap.CollapseAll();
				// Unchecking everything before Checked is set on the hit leaves only the found
				// node checked.
				UncheckAllNodes(WebofficeNet.OzFormMain.Instance.treeViewSiteMap.Nodes);
				AfterSelect(HitnodeSearched);
				HitnodeSearched.Checked = true;

				// Walks from the hit up to the root, expanding each level; after CollapseAll this
				// leaves only the path to the found node open.
				for (TreeNode ptn = HitnodeSearched; ptn != null; ptn = ptn.Parent)
				{
					ptn.Expand();
				}
			}
			else
			{
				if (WebofficeNet.Program.ceo.Editor.currentNodeId > 0)
				{
					WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text = WebofficeNet.Program.ceo.Editor.currentNodeId.ToString();
				}
				else
				{
					WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text = "";
				}
			}
		} // set selected treenode
		#endregion



		#region == SELECTING AND CHECKING FUNCTIONS (TREEVIEW)
		/// <summary>
		/// Marks the given top-level nodes and, through CheckChildren, every descendant as checked.
		/// </summary>
		public static void CheckAllNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode n in nodes)
			{
				n.Checked = true;
				CheckChildren(n, true);
			}
		}

		/// <summary>
		/// Used by SelectedTreeViewItem to clear all checks before the found node is checked.
		/// </summary>
		public static void UncheckAllNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode n in nodes)
			{
				n.Checked = false;
				CheckChildren(n, false);
			}
		}

		/// <summary>
		/// Depth-first: each child's subtree is handled before the child itself. Besides the check
		/// state it resets the colours to the window defaults, which clears openPage's highlight,
		/// but only below the passed node; that node's own colours are untouched.
		/// </summary>
		private static void CheckChildren(TreeNode rootNode, Boolean isChecked)
		{
			foreach (TreeNode n in rootNode.Nodes)
			{
				CheckChildren(n, isChecked);
				n.Checked = isChecked;
				n.BackColor = SystemColors.Window;
				n.ForeColor = SystemColors.WindowText;
			}
		}


		#endregion === SELECTING AND CHECKING FUNCTIONS (TREEVIEW)


		#region Back and forward list
		/// <summary>
		/// openPage runs first, and addToHistory follows whatever openPage reports, so the caption
		/// is recorded even when opening sets an error.
		/// </summary>
		public static void AfterSelect(TreeNode snode)
		{
			openPage(snode);

			addToHistory(snode.Text);

		}

		private static void openPage(TreeNode snode)
		{
			// Captions have the form 'Name.Id', and the id is the part after the last dot. If
			// parsing fails an error is logged, but TryParse leaves nodeId at 0 and that 0 is
			// still stored as SelectedNodeId.
			String PageName = snode.Text;

			WebofficeNet.OzFormMain.Instance._currentTreeNode = snode;
			int nodeId;
			if (!int.TryParse(PageName.Split('.').Last(), out nodeId))
			{
				WebofficeNet.Logger.LogError(1001, "Invalid page name: " + PageName);
			}
			WebofficeNet.OzFormMain.Instance.SelectedNodeId = nodeId;
			WebofficeNet.Program.ceo.EventDispatcher.onSelectedNode(WebofficeNet.OzFormMain.Instance.SelectedNodeId);
			// FormDebug.Error, read after the dispatcher has been notified, chooses between
			// highlighting the new node and undoing the selection highlight.
			if (!WebofficeNet.Program.ceo.FormDebug.Error)
			{
				WebofficeNet.Program.ceo.Editor.currentNodeName = PageName;
				// The previously highlighted node, found by name, goes back to the default colours
				// before the new node gets the menu-highlight colours.
				TreeNode prevHighlighted = WebofficeNet.OzFormMain.Instance.FindTreeviewItemByName(WebofficeNet.OzFormMain.Instance.PrevSelectedNodeName);
				if (prevHighlighted != null)
				{
					prevHighlighted.BackColor = SystemColors.Window;
					prevHighlighted.ForeColor = SystemColors.WindowText;
				}
				if (WebofficeNet.OzFormMain.Instance._currentTreeNode != null)
				{
					WebofficeNet.OzFormMain.Instance._currentTreeNode.BackColor = SystemColors.MenuHighlight;
					WebofficeNet.OzFormMain.Instance._currentTreeNode.ForeColor = Color.White;
				}
				// Keeps the page-number box in step with the opened node.
				WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text = nodeId.ToString();
				WebofficeNet.OzFormMain.Instance.ControlButtonEnabled(null);
			}
			else
			{
				// On error the wait cursor is cleared and the tree's selected node loses its
				// highlight colours. The AfterSelect and BeforeSelect handlers are detached for
				// the recolouring and attached again afterwards.
				WebofficeNet.OzFormMain.Instance.UseWaitCursor = false;
				if (WebofficeNet.OzFormMain.Instance.treeViewSiteMap.SelectedNode != null)
				{
					WebofficeNet.OzFormMain.Instance.treeViewSiteMap.AfterSelect -= WebofficeNet.OzFormMain.Instance.TreeViewSiteMap_AfterSelect;
					WebofficeNet.OzFormMain.Instance.treeViewSiteMap.BeforeSelect -= WebofficeNet.OzFormMain.Instance.TreeViewSiteMap_BeforeSelect;
					WebofficeNet.OzFormMain.Instance.treeViewSiteMap.SelectedNode.BackColor = SystemColors.Window;
					WebofficeNet.OzFormMain.Instance.treeViewSiteMap.SelectedNode.ForeColor = SystemColors.WindowText;
					WebofficeNet.OzFormMain.Instance.treeViewSiteMap.AfterSelect += WebofficeNet.OzFormMain.Instance.TreeViewSiteMap_AfterSelect;
					WebofficeNet.OzFormMain.Instance.treeViewSiteMap.BeforeSelect += WebofficeNet.OzFormMain.Instance.TreeViewSiteMap_BeforeSelect;
				}
			}
			// Subscribes once, whatever the number of pages opened.
			WebofficeNet.OzFormMain.Instance.TC_CodeEditors.Selecting -= WebofficeNet.OzFormMain.Instance.TC_CodeEditors_Selecting;
			WebofficeNet.OzFormMain.Instance.TC_CodeEditors.Selecting += WebofficeNet.OzFormMain.Instance.TC_CodeEditors_Selecting;
		}

		private static void loadHistoryForSite()
		{
			// Reads the history for the site in the URL combo box from DataDir/History, using a
			// file name derived from the site text. Any exception is swallowed and leaves the list
			// in whatever state it had reached.
			try
			{
				String SiteName = WebofficeNet.OzFormMain.Instance.ComboBox_urls.Text;
				String FileName = OzCommonStrings.ToFileName(SiteName);

				String HistoryPath = Path.Combine(OzFileManager.DataDir, "History");
				String HistoryFilePath = Path.Combine(HistoryPath, FileName);

				OzLogger.Log(BootLoader.LogSource, LogLevel.INFO, "Loading history from: " + HistoryFilePath);

				// A site without a history file starts with an empty list, not the last site's.
				WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.Clear();
				if (!File.Exists(HistoryFilePath))
					return;
				String HistoryContent = OzFileManager.ReadFile(HistoryFilePath, null);
				// CRLF matches the separator saveHistoryForSite writes. StringSplitOptions.None
				// keeps empty pieces, so an empty file gives one empty entry.
				string[] HistoryItems = HistoryContent.Split(new[] { "\r\n" }, StringSplitOptions.None);



				WebofficeNet.OzFormMain.Instance.listBoxHistory.BeginUpdate();
				WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.Clear();
				WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.AddRange(HistoryItems);
				WebofficeNet.OzFormMain.Instance.listBoxHistory.EndUpdate();

			}
			catch
			{
			}
		}

		private static void saveHistoryForSite()
		{
			// Writes the whole list back as CRLF-joined text, creating the History folder first if
			// needed. Errors are ignored.
			try
			{
				String SiteName = WebofficeNet.OzFormMain.Instance.ComboBox_urls.Text;
				String FileName = OzCommonStrings.ToFileName(SiteName);

				String HistoryPath = Path.Combine(OzFileManager.DataDir, "History");
				OzFileManager.CreateDirIfNe(HistoryPath);
				String HistoryFilePath = Path.Combine(HistoryPath, FileName);

				// OfType<String> skips any list items that are not strings.
				String[] HistoryItems = WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.OfType<String>().ToArray();
				String HistoryContent = String.Join("\r\n", HistoryItems);

				OzFileManager.WriteFile(HistoryFilePath, HistoryContent);
			}
			catch
			{
			}
		}

		private static void addToHistory(String pageName)
		{
			// Puts pageName at the top of the history, and does nothing if it is already first.
			// Otherwise the items are scanned, copying each one that differs from pageName, until
			// index 51. limitExposed becomes true when pageName is found or an item past index 50
			// is reached, so at most 51 items are copied.
			Boolean limitExposed = false;
			List<String> withoutFirst50 = new List<String>();
			String[] items = WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.OfType<String>().ToArray();

			if (items.Length != 0)
			{
				int i = 0;
				if (items[0] == pageName)
					return;


				foreach (String item in items)
				{
					if (i++ > 50)
					{
						limitExposed = true;
						break;
					}

					if (item != pageName)
					{
						withoutFirst50.Add(item);
					}
					else limitExposed = true;

				}
			}




			WebofficeNet.OzFormMain.Instance.listBoxHistory.BeginUpdate();
			// With limitExposed set, the list is rebuilt as pageName followed by the copied items;
			// otherwise pageName is only inserted at the front. Example: with [A,B,C], opening B
			// gives [B,A,C] and opening D gives [D,A,B,C].
			if (limitExposed)
				WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.Clear();

			WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.Insert(0, pageName);

			if (limitExposed)
			{
				WebofficeNet.OzFormMain.Instance.listBoxHistory.Items.AddRange(withoutFirst50.ToArray());
			}

			WebofficeNet.OzFormMain.Instance.listBoxHistory.EndUpdate();

			// Every change is saved straight away to the current site's history file.
			saveHistoryForSite();
		}

		public static void openNode(String pageName)
		{
			// Opens a history entry by its caption. The id after the last dot is put into the
			// page-number box and the Go handler is called with null arguments, which it does not
			// use. Captions without a numeric tail are ignored.
			int NodeId;
			if (!int.TryParse(pageName.Split('.').Last(), out NodeId))
				return;

			WebofficeNet.OzFormMain.Instance.textBoxPageNumber.Text = NodeId.ToString();
			ButtonPageNumberGo_Click_1(null, null);
		}
		#endregion Back and forward list
		#region ==================================  GO COMBO Method  ============================================

		public static void GoButton_Click(Object sender, EventArgs e)
		{
			// A false result from QuestionSave cancels the navigation before the URL is changed.
			if (!WebofficeNet.OzFormMain.Instance.QuestionSave())
				return;

			// The prefixed URL is written back to the combo box before opening, so the box and
			// later readers of its text see the same value.
			WebofficeNet.OzFormMain.Instance.ComboBox_urls.Text = Httpurl(WebofficeNet.OzFormMain.Instance.ComboBox_urls.Text);
			WebofficeNet.OzSiteManager.Instance.OpenSite(WebofficeNet.OzFormMain.Instance.ComboBox_urls.Text);
		}

		private static string Httpurl(string url)
		{
			if (!url.StartsWith("http://") && !url.StartsWith("https://"))
				url = "http://" + url;
			return url;
		}

		#endregion
		#region Create sitemap treeview

		public static void FillTreeview(WebofficeNet.OzSitemap sitemap)
		{
            // Reloads the site's history, then rebuilds the tree from the sitemap root inside
            // BeginUpdate/EndUpdate. The root itself is not shown; its children become the
            // top-level nodes.
            loadHistoryForSite();

            int newSelectedNodeId = 0;

			TreeView newTreeView = WebofficeNet.OzFormMain.Instance.treeViewSiteMap;
			newTreeView.BeginUpdate();
			newTreeView.Nodes.Clear();
			TreeNodeCollection FillResult = FillTreeview(sitemap.Root).Nodes;
			foreach (TreeNode item in FillResult)
			{
				newTreeView.Nodes.Add(item);
				if (item == WebofficeNet.Program.ceo.FormMain._currentTreeNode)
				{
					newTreeView.SelectedNode = item;
					newSelectedNodeId = newTreeView.Nodes.IndexOf(item);
				}
			}
            //Hightlight selected item
            if (newTreeView.SelectedNode != null)
            {
                // A selected node gets the same highlight colours openPage uses.
                newTreeView.SelectedNode.BackColor = SystemColors.MenuHighlight;
                newTreeView.SelectedNode.ForeColor = Color.White;
            }
            newTreeView.EndUpdate();
		}
		private static TreeNode FillTreeview(WebofficeNet.OzSitemapItem sitemapItem)
		{
			// Recursively turns a sitemap item and its children into nodes captioned 'Name.ID',
			// the format openPage, openNode and the history take the id from.
			TreeNode newNode = new TreeNode(sitemapItem.Name + "." + sitemapItem.ID);
			foreach (WebofficeNet.OzSitemapItem item in sitemapItem.Children)
			{
				newNode.Nodes.Add(FillTreeview(item));
			}
			return newNode;
		}
		#endregion
		#region Other method
		public static void WebBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			// Runs for every navigation of the embedded browser: it logs the target, hides any
			// link tooltip, and handles some URLs as commands.
			OzLogger.Log(OzFeatureWebserver.Instance.LogSource, LogLevel.INFO, "Embedded browser navigating to: " + e.Url?.ToString());
			#region onmouseover link tooltip
			// With the timer set to null, the anchor handlers attached in WebBrowser1_Navigated do
			// nothing until that method creates a new timer.
			if (WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse != null)
			{
				WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse.Stop();
				WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse = null;
				WebofficeNet.OzFormMain.Instance.Lbl_WebBrowserStatusBar.Visible = false;
			}
			#endregion


			// URLs with this host are commands and are always cancelled. '/editsite' with an
			// 'editurl' query parameter opens that site in the editor.
			if (e.Url.Host == "ozeki")
			{
				if (e.Url.LocalPath == "/editsite")
				{
					Dictionary<String, String> queryParams = QueryStringParse(e.Url.Query);
					if (queryParams.ContainsKey("editurl"))
					{
						String siteUrlToEdit = queryParams["editurl"];
						WebofficeNet.OzSiteManager.Instance.OpenSite(siteUrlToEdit);
					}
				}
				e.Cancel = true;
			}
			else
			{
				// A URL containing 'mode=delSite' removes the stored login hash for the site given
				// after 'delUrl'. The offset 7 skips 'delUrl' and the character after it, so
				// 'delUrl=site%20x' yields 'site x'. This navigation is not cancelled.
				if (e.Url.AbsoluteUri.IndexOf("mode=delSite") != -1)
				{
					string DeleteingUrl = Uri.UnescapeDataString(e.Url.AbsoluteUri.Substring(e.Url.AbsoluteUri.IndexOf("delUrl") + 7));
					WebofficeNet.Program.ceo.Config.DelLoginhash(DeleteingUrl.Trim());
				}
			}
		}

		public static void WebBrowser1_Navigated(Object sender, WebBrowserNavigatedEventArgs e)
		{
			#region onmouseover link tooltip
			// When the page has a body, a fresh 300 ms timer is created and every anchor is
			// hooked. Hovering shows the anchor's decoded href in the status label, and leaving
			// starts the timer, whose first tick hides and clears the label.
			if (WebofficeNet.OzFormMain.Instance.webBrowser1.Document.Body != null)
			{
				WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse = new System.Windows.Forms.Timer();
				WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse.Interval = 300;
				WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse.Tick += (Msender, Mevent) =>
				{
					if (WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse != null)
					{
						WebofficeNet.OzFormMain.Instance.Lbl_WebBrowserStatusBar.Visible = false;
						WebofficeNet.OzFormMain.Instance.Lbl_WebBrowserStatusBar.Text = "";
						WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse.Stop();
					}
				};

				// Find all the anchor elements of the page
				HtmlElementCollection elems = WebofficeNet.OzFormMain.Instance.webBrowser1.Document.GetElementsByTagName("a");

				foreach (HtmlElement elem in elems)
				{
					// Hook their events
					elem.MouseOver += (Msender, Mevent) =>
					{
						if (WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse != null)
						{
							HtmlElement el = (HtmlElement)Msender;

							// Get the OuterHtml of the Element. This is <TAG attr="value" attr="value"> InnerText </TAG>
							int index = el.OuterHtml.IndexOf("href");  // Find the index of the first href in the <A> tag
							if (index > 0)
							{
								// The +6 skips 'href', '=' and the opening quote. For '<a
								// href="/x">' the rest is '/x">', and the text before the next
								// quote, '/x', is shown.
								String href = el.OuterHtml.Substring(index + 6);    // Just partition the string so it starts directly after the href=
								int indexQuote = href.IndexOf("\"");    // Find the next quotation mark
								if (indexQuote > 0)
								{
									WebofficeNet.OzFormMain.Instance.Lbl_WebBrowserStatusBar.Text = System.Web.HttpUtility.UrlDecode(href.Remove(indexQuote));
									WebofficeNet.OzFormMain.Instance.Lbl_WebBrowserStatusBar.Visible = true;
									// Stopping the timer keeps the label visible while the pointer
									// stays over a link.
									WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse.Stop();
								}
							}
						}
					};
					elem.MouseLeave += (Msender, Mevent) =>
					{
						if (WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse != null)
							WebofficeNet.OzFormMain.Instance._timerStatusbarVisiblyFalse.Start();
					};
				}
			}

			#endregion

			if (e.Url.AbsoluteUri.StartsWith("http://www.ozeki.hu/index.php?owpn=251"))
			{
				// load URL to combobox
				if ((WebofficeNet.OzFormMain.Instance.webBrowser1.Document.Body != null) && (WebofficeNet.OzFormMain.Instance.webBrowser1.Document.Body.InnerText != null))
				{
					String[] lines = WebofficeNet.OzFormMain.Instance.webBrowser1.Document.Body.InnerText.Split('\n');
					foreach (String line in lines)
					{
						if (line.Trim().StartsWith("http://"))
							WebofficeNet.Program.ceo.FormMain.AddUrlAdress(line.Trim());
					}
				}
			}


			// UnFreeForm runs after every navigation, whichever branch was taken.
			WebofficeNet.OzFormMain.Instance.UnFreeForm();
		}

		public static void Bt_WebsiteRefresh_Click(object sender, EventArgs e)
		{
			// Acts only when the browser is split or full screen and code-library mode is off. In
			// split mode the browser is blanked and then given the editor's current text through
			// ModifyDocumentText; in full-screen mode the loaded page is reloaded.
			if ((WebofficeNet.OzFormMain.Instance.IsSplitBrowser || WebofficeNet.OzFormMain.Instance.IsBrowserFullScreen) && !WebofficeNet.OzFormMain.Instance.IsCodeLib)
			{
				if (WebofficeNet.OzFormMain.Instance.IsSplitBrowser)
				{
					WebofficeNet.Program.ceo.FormMain.webBrowser1.Navigate("about:blank");
					WebofficeNet.Program.ceo.FormMain.webBrowser1.DocumentText = WebofficeNet.OzFormMain.Instance.ModifyDocumentText(WebofficeNet.Program.ceo.FormMain.Editor.Text);
				}
				else
					WebofficeNet.Program.ceo.FormMain.webBrowser1.Refresh();
			}
		}

		public static Dictionary<string, string> QueryStringParse(string querystring)
		{

			// Turns 'a=1&b=x%20y&flag' into {a:'1', b:'x y', flag:''}. Only the first '=' splits a
			// pair, values are URL-decoded as UTF-8 while keys are not, and for a repeated key the
			// first occurrence wins. An empty query gives one entry with an empty key.
			if (querystring.StartsWith("?"))
				querystring = querystring.Substring(1, querystring.Length - 1);
			//create a dictionary of query string exmaple  ?agent=B001&desk=D004&interface=SOQOSDP&loginID=B001   
			Dictionary<string, string> dict = new Dictionary<string, string>();
			string[] pairs = querystring.Split('&');
			foreach (string pair in pairs)
			{
				string key = pair;
				string value = "";
				if (pair.Contains("="))
				{
					string[] parts = pair.Split(new char[] { '=' }, 2);
					key = parts[0];
					value = HttpUtility.UrlDecode(parts[1], Encoding.UTF8);
				}
				if (!dict.ContainsKey(key))
					dict.Add(key, value);
			}
			return dict;
		}

		public static void Upload_FileAndPaste_Click(object sender, EventArgs e)
		{
			// Lets the user pick several files and uploads them one at a time: the first upload
			// starts here and each completion starts the next. An exception from the dialog is
			// swallowed and leaves result at No, so nothing is uploaded.
			DialogResult result = DialogResult.No;
			OpenFileDialog openFileDialog1 = null;
			try
			{
				openFileDialog1 = new OpenFileDialog();
				openFileDialog1.Multiselect = true;
				openFileDialog1.AutoUpgradeEnabled = false;
				result = openFileDialog1.ShowDialog(WebofficeNet.OzFormMain.Instance);
			}
			catch (Exception) { }
			if (result == DialogResult.OK)
			{
				fileNames = openFileDialog1.FileNames;
				uploadFiles = fileNames.GetEnumerator();

				// MoveNext puts the shared enumerator on the first file; the completion handler
				// relies on Current being the file just uploaded.
				if (!uploadFiles.MoveNext())
					return;

				string path = uploadFiles.Current.ToString();

				startUpload(path);
				pleaseWait = new WebofficeNet.MessageWindows.FormPleaseWait();
				// ShowDialog blocks here until the completion handler closes the dialog through
				// BeginInvoke.
				pleaseWait.ShowDialog();
			}

		}

		private static void startUpload(String path)
		{
			// Subscribes before the upload thread starts, and the handler unsubscribes itself, so
			// each upload in the chain has one subscription.
			WebofficeNet.Program.ceo.Transport.ComplitedUploadFileThread += new EventHandler<WebofficeNet.AttachmentsInfo>(Transport_CompletedUploadFileThread);
			WebofficeNet.Program.ceo.Transport.UploadFileThread(path);
		}

		private static void Transport_CompletedUploadFileThread(object sender, WebofficeNet.AttachmentsInfo e)
		{
			// Editor changes and the dialog close are passed to the form's thread with
			// BeginInvoke.
			WebofficeNet.Program.ceo.Transport.ComplitedUploadFileThread -= new EventHandler<WebofficeNet.AttachmentsInfo>(Transport_CompletedUploadFileThread);
			// path is read before MoveNext advances the enumerator, so the inserted snippet
			// belongs to the finished file. For [a.png, b.css], a.png's completion inserts the
			// image and starts b.css; b.css's completion inserts the stylesheet link and closes
			// the dialog.
			string path = uploadFiles.Current.ToString();

			if (uploadFiles.MoveNext())
			{
				WebofficeNet.OzFormMain.Instance.BeginInvoke(new Action(() => { InsertFilePath(path); }));
				startUpload(uploadFiles.Current.ToString());
			}
			else
			{
				WebofficeNet.OzFormMain.Instance.BeginInvoke(new Action(() => { InsertFilePath(path); pleaseWait.Close(); }));
			}
		}

        private static void InsertFilePath(String path)
		{
			// Chooses the snippet by case-insensitive extension, and the first match wins. Raster
			// images and .svg get the figure markup, .mp4/.ogg/.webm a video element, .css a
			// stylesheet link, .js a script tag, and anything else a plain link.
			if (isImage(path))
			{
				InsertImage(path);
			}
			else if (isNonResizableImage(path))
			{
				InsertImage(path);
			}
			else if (isVideo(path))
			{
				InsertVideo(path);
			}
			else if (isCSS(path))
			{
				InsertCSS(path);
			}
			else if (isJS(path))
			{
				InsertJS(path);
			}
			else
				InsertAttachedFilePath(path);
		}

		private static void InsertAttachedFilePath(String path)
		{
			String strippedPath = Path.GetFileName(path);
			String template = "<A href=\"/attachments/{0}/{1}\" border=0/>{1}</A>\r\n";
			String insertPath = String.Format(template, WebofficeNet.Program.ceo.Editor.currentNodeId, strippedPath);
			// The colour handlers pass an opening and a closing tag to InsertText; here the
			// closing part is empty.
			WebofficeNet.OzFormMain.Instance.Editor.InsertText(insertPath, "");
		}

		public static void Insert_Table_Click(object sender, EventArgs e)
		{
			// actX and actY are inclusive upper bounds, so the table has actY+1 rows of actX+1
			// empty cells. actX=2 and actY=1 give 2 rows of 3 cells.
			if (WebofficeNet.OzFormMain.Instance.InsertTableDialog.ShowDialog() == DialogResult.OK)
			{
				String tableStr = "<table border=1>\r\n";

				for (int y = 0; y <= WebofficeNet.OzFormMain.Instance.InsertTableDialog.actY; y++)
				{
					tableStr += "<tr>\r\n";

					for (int x = 0; x <= WebofficeNet.OzFormMain.Instance.InsertTableDialog.actX; x++)
						tableStr += "<td></td>\r\n";

					tableStr += "</tr>\r\n";
				}

				tableStr += "</table>\r\n";
				WebofficeNet.OzFormMain.Instance.Editor.InsertText(tableStr, "");
			}
		}
		public static void Rename_Attachment_Click(object sender, EventArgs e)
		{
			// Expects the selected text to be an attachment path; a leading slash is dropped. For
			// 'attachments/12/img.png' the node id text is '12' and the file name is 'img.png'.
			String path = "attachments/";
			String currentPath = WebofficeNet.OzFormMain.Instance.Editor.SelectedText;
			if (currentPath.StartsWith("/")) currentPath = currentPath.Substring(1);
			if (string.IsNullOrEmpty(currentPath) || !currentPath.StartsWith(path))
			{
				MessageBox.Show("Bad highlight! Example: attachments/111/image.png");
			}
			else
			{
				String siteUrl = WebofficeNet.Program.ceo.Editor.SiteURL;
				String fullName = Path.GetFileName(currentPath);
				String nodeIdStr = currentPath.Replace(path, string.Empty).Replace("/" + fullName, string.Empty);
				int nodeId;
				// A middle part that is not a number, such as a nested folder, ends the rename
				// without a message.
				if (!int.TryParse(nodeIdStr, out nodeId)) return;

				WebofficeNet.UserControls.RenameDialog renamer = new WebofficeNet.UserControls.RenameDialog(fullName);
				if (renamer.ShowDialog() != DialogResult.OK) return;
				String newName = renamer.NewName;
				// The rename is done on the server first. Only if it succeeds is the old file name
				// replaced as plain text wherever it appears in the editor.
				bool success = WebofficeNet.Program.ceo.Transport.RenameAttachmentFile(siteUrl, nodeId, fullName, newName);
				if (!success) return;
				WebofficeNet.OzFormMain.Instance.Editor.Text = WebofficeNet.OzFormMain.Instance.Editor.Text.Replace(fullName, newName);
			}
		}

		public static void ImagePaste(string fileName, PasteImageEventArgs e)
		{
			// Rejects an empty name or one with characters that are invalid in file names before
			// building the temp-folder path.
			if (String.IsNullOrEmpty(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return;

			String tempFolder = Path.GetTempPath();
			String imageFilePath = Path.Combine(tempFolder, fileName);

			OzImg image = new OzImg(imageFilePath);
			image.Image = OzImageWrapper_SysDrawing.CreateFromDotNetObj(e.Image);

			UploadAndPasteImage(image);
		}
		private static void UploadAndPasteImage(params OzImg[] images)
		{
			// Uploads each image synchronously to the current node and inserts the image snippet
			// only when the upload succeeds; failures are skipped without a message.
			foreach (var image in images)
			{
				WebofficeNet.AttachmentsInfo attcInfo;
				if (WebofficeNet.Program.ceo.Transport.UploadFile(WebofficeNet.Program.ceo.Editor.SiteURL, WebofficeNet.Program.ceo.Editor.currentNodeId, image.Path, out attcInfo))
				{
					InsertImage(image.FileName);

				}
			}
		}

		private static bool isJS(String path) => path.ToLowerInvariant().EndsWith(".js");
		private static void InsertJS(String path)
		{
			String strippedPath = Path.GetFileName(path);
			String template = "<script src=\"/attachments/{0}/{1}\" type=\"text/javascript\"></script>\r\n";
			String insertData = String.Format(template, WebofficeNet.Program.ceo.Editor.currentNodeId, strippedPath);
			WebofficeNet.OzFormMain.Instance.Editor.InsertText(insertData, "");
		}

		private static bool isCSS(String path) => path.ToLowerInvariant().EndsWith(".css");
		private static void InsertCSS(String path)
		{
			String strippedPath = Path.GetFileName(path);
			String template = "<link rel=\"stylesheet\" href=\"/attachments/{0}/{1}\">\r\n";
			String insertData = String.Format(template, WebofficeNet.Program.ceo.Editor.currentNodeId, strippedPath);
			WebofficeNet.OzFormMain.Instance.Editor.InsertText(insertData, "");
		}
		public static void Tsb_HighLightFont_Click(Object sender, EventArgs e)
		{
			if (WebofficeNet.OzFormMain.Instance.colorDialog1.ShowDialog().Equals(DialogResult.OK))
			{
				// Each colour component is formatted as hex, right-aligned to width 2, and the
				// padding space becomes 0. R=10, G=255, B=0 gives #0AFF00, which becomes the
				// span's background colour around the selection.
				String R = String.Format("{0,2:X}", WebofficeNet.OzFormMain.Instance.colorDialog1.Color.R).Replace(' ', '0');
				String G = String.Format("{0,2:X}", WebofficeNet.OzFormMain.Instance.colorDialog1.Color.G).Replace(' ', '0');
				String B = String.Format("{0,2:X}", WebofficeNet.OzFormMain.Instance.colorDialog1.Color.B).Replace(' ', '0');
				WebofficeNet.OzFormMain.Instance.Editor.InsertText("<span style=\"background-color: #" + R + G + B + "\">", "</span>");
			}
		}

		public static void Tsb_ColorFont_Click(Object sender, EventArgs e)
		{
			if (WebofficeNet.OzFormMain.Instance.colorDialog1.ShowDialog().Equals(DialogResult.OK))
			{
				// Same hex conversion as the highlight button, wrapping the selection in a font
				// colour tag.
				String R = String.Format("{0,2:X}", WebofficeNet.OzFormMain.Instance.colorDialog1.Color.R).Replace(' ', '0');
				String G = String.Format("{0,2:X}", WebofficeNet.OzFormMain.Instance.colorDialog1.Color.G).Replace(' ', '0');
				String B = String.Format("{0,2:X}", WebofficeNet.OzFormMain.Instance.colorDialog1.Color.B).Replace(' ', '0');
				WebofficeNet.OzFormMain.Instance.Editor.InsertText("<font color=\"#" + R + G + B + "\">", "</font>");
			}
		}
		private static bool isVideo(String path)
		{
			string pathLow = path.ToLowerInvariant();
			return pathLow.EndsWith(".mp4") || pathLow.EndsWith(".ogg") || pathLow.EndsWith(".webm");
		}
		private static void InsertVideo(String path)
		{
			String strippedPath = Path.GetFileName(path);
			// The type is the extension without its dot, so clip.webm gives video/webm.
			String extcutted = Path.GetExtension(strippedPath).Substring(1);
			String template = "\r\n<p class=\"video\">\r\n    <video width=\"800\" poster=\"\" controls title=\"\" >\r\n         <source src=\"/attachments/{0}/{1}\" type =\"video/{2}\">\r\n         Your browser does not support the video tag.\r\n    </video>\r\n</p>\r\n";
			String insertImage = String.Format(template, WebofficeNet.Program.ceo.Editor.currentNodeId, strippedPath, extcutted);
			WebofficeNet.OzFormMain.Instance.Editor.InsertText(insertImage, "");
		}
		private static bool isImage(string path)
		{
			string pathLow = path.ToLowerInvariant();
			return pathLow.EndsWith(".jpg") || pathLow.EndsWith(".jpeg") || pathLow.EndsWith(".gif") || pathLow.EndsWith(".png") || pathLow.EndsWith(".webp");
		}

		private static bool isNonResizableImage(string path) => path.ToLowerInvariant().EndsWith(".svg");

		private static void InsertImage(String path)
		{
			// Inserts a figure block with a placeholder caption; .svg files get the same markup.
			String strippedPath = Path.GetFileName(path);
			String template = "<p class=\"image\">\r\n   <figure>\r\n      <img src=\"/attachments/{0}/{1}\" class=\"screenshot\" border=0 alt=\"\" title=\"\"/>\r\n      <figcaption>Figure 1 - </figcaption>\r\n   </figure>\r\n</p>\r\n";
			String insertImage = String.Format(template, WebofficeNet.Program.ceo.Editor.currentNodeId, strippedPath);
			WebofficeNet.OzFormMain.Instance.Editor.InsertText(insertImage, "");
		}
		#endregion Method
		#endregion Event methods

		public static void FormLoad()
		{
			// Sets up the form at load: a fixed sitemap width, the controller start, context menus
			// handed to their controllers, and some help items hidden.
			WebofficeNet.OzFormMain.Instance.splitContainerSitemapToEditor.SplitterDistance = 200;
			WebofficeNet.OzFormMain.Instance.menuStrip1.Width = 200;

			WebofficeNet.Program.ceo.Start();
			WebofficeNet.Program.ceo.TreeViewContextControl.TreeviewContextMenuStrip = WebofficeNet.OzFormMain.Instance.TreeViewContextMenuStrip;
			WebofficeNet.Program.ceo.EditorContextControl.EditorContextMenuStrip = WebofficeNet.OzFormMain.Instance.CodeEditorContextMenuStrip;

			WebofficeNet.OzFormMain.Instance.RefreshFormTitle("");

			// Hiding unusable features from the form.
			WebofficeNet.OzFormMain.Instance.Tsmi_HelpPHP.Visible = false;
			WebofficeNet.OzFormMain.Instance.Tsmi_HelpHTML.Visible = false;
			WebofficeNet.OzFormMain.Instance.toolStripSeparator6.Visible = false;
			WebofficeNet.OzFormMain.Instance.ComboBox_urls.Focus();

			// Initialize TextEditor
			WebofficeNet.OzFormMain.Instance.KeyPreview = true;
			// KeyPreview lets FormMain_KeyDown see keys before the focused control does.
			WebofficeNet.OzFormMain.Instance.KeyDown += WebofficeNet.OzFormMain.Instance.FormMain_KeyDown;
			WebofficeNet.OzFormMain.Instance.Editor = new TextEditorControl();
			WebofficeNet.OzFormMain.Instance.Editor.Dock = DockStyle.Fill;
			// The new editor's context-menu and image-paste events are wired to the form; the
			// paste handler is the way into ImagePaste.
			WebofficeNet.OzFormMain.Instance.Editor.ActiveTextAreaControl.ShowContextMenu += WebofficeNet.OzFormMain.Instance.ActiveTextAreaControl_ShowContextMenu;
			WebofficeNet.OzFormMain.Instance.Editor.ActiveTextAreaControl.TextArea.ClipboardHandler.OnPasteImage += WebofficeNet.OzFormMain.Instance.Image_Pasted;

			// _panelEditor is a grey overlay with 15 pixels of padding. It holds the _panelLabell
			// panel, whose click runs l_ClickMakeEditorVisible, and the inherited-content notice.
			WebofficeNet.OzFormMain.Instance._panelEditor.BackColor = Color.LightGray;
			WebofficeNet.OzFormMain.Instance._panelEditor.Padding = new Padding(15);
			WebofficeNet.OzFormMain.Instance._panelEditor.Dock = DockStyle.Fill;
			WebofficeNet.OzFormMain.Instance._panelLabell.Dock = DockStyle.Fill;
			WebofficeNet.OzFormMain.Instance._panelLabell.BackColor = Color.LightGray;
			WebofficeNet.OzFormMain.Instance._panelLabell.Font = WebofficeNet.OzFormMain.Instance.Editor.Font;
			WebofficeNet.OzFormMain.Instance._panelLabell.Margin = new Padding(0);
			WebofficeNet.OzFormMain.Instance._panelLabell.Click += WebofficeNet.OzFormMain.Instance.l_ClickMakeEditorVisible;

			WebofficeNet.OzFormMain.Instance.Editor.Visible = true;
			WebofficeNet.OzFormMain.Instance._panelEditor.Controls.Add(WebofficeNet.OzFormMain.Instance._panelLabell);


			// Display inheritance info.
			Label inheritedFromInfo = new Label();
			// The notice combines a khaki bold label with a copy button that runs Bt_Copy_Click; a
			// 15-pixel spacer panel sits beside the button.
			inheritedFromInfo.Text = " Inherited content. ";
			inheritedFromInfo.Dock = DockStyle.Top;
			inheritedFromInfo.BackColor = Color.Khaki;
			inheritedFromInfo.AutoSize = true;
			inheritedFromInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			Button copyButton = new Button();
			copyButton.AutoSize = true;
			copyButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			copyButton.Text = "Copy of the current page.";
			copyButton.Dock = DockStyle.Left;
			copyButton.Click += WebofficeNet.OzFormMain.Instance.Bt_Copy_Click;

			inheritedFromInfo.Font = new Font(FontFamily.GenericMonospace, 10, FontStyle.Bold);
			inheritedFromInfo.BorderStyle = BorderStyle.FixedSingle;

			Panel copyButtonPanel = new Panel();
			copyButtonPanel.Dock = DockStyle.Top;
			copyButtonPanel.Height = copyButton.Height;

			Panel copyButtonDefaultMargin = new Panel();
			copyButtonDefaultMargin.Dock = DockStyle.Left;
			copyButtonDefaultMargin.Width = 15;
			copyButtonPanel.Controls.Add(copyButton);
			copyButtonPanel.Controls.Add(copyButtonDefaultMargin);



			Panel inheritedInfoPanel = new Panel();
			inheritedInfoPanel.Controls.Add(copyButtonPanel);
			inheritedInfoPanel.Controls.Add(inheritedFromInfo);
			inheritedInfoPanel.AutoSize = true;
			inheritedInfoPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			// The notice panel is at least 175 by 100 pixels, grows with its contents and docks to
			// the right of the overlay.
			inheritedInfoPanel.MinimumSize = new Size(175, 100);
			inheritedInfoPanel.Width = copyButton.Width;
			inheritedInfoPanel.Dock = DockStyle.Right;
			WebofficeNet.OzFormMain.Instance._panelEditor.Controls.Add(inheritedInfoPanel);

			WebofficeNet.OzFormMain.Instance._panelEditor.Visible = false;


			// The editor and the overlay both fill PanelTexteditor; the overlay starts hidden.
			WebofficeNet.OzFormMain.Instance.PanelTexteditor.Controls.Add(WebofficeNet.OzFormMain.Instance.Editor);
			WebofficeNet.OzFormMain.Instance.PanelTexteditor.Controls.Add(WebofficeNet.OzFormMain.Instance._panelEditor);

		}

		public delegate void InvokeDelegate();
	}
}
