using System.Collections.Generic;
using System.Windows.Forms;
using Ozeki;

namespace WebofficeNet
{
    /// <summary>
    /// The open site and page: loads the page's regions into the tabs and the editor, saves them,
    /// and moves pages in the tree.
    /// </summary>
    public class OzEditor
    {
        public string SiteURL;
        public int currentNodeId;
        public string currentNodeName;

        /// <summary>
        /// One tab per region of the page; with selectFirst the first tab is selected and loaded.
        /// </summary>
        public void FillRegionsList(int nodeId, bool selectFirst)
        {
            OzFormMain form = Program.ceo.FormMain;
            List<ozRegionItem> regions;
            if (!Program.ceo.Transport.GetRegionList(SiteURL, nodeId, out regions))
                return;
            currentNodeId = nodeId;
            form.RemoveEvent();
            form.TC_CodeEditors.TabPages.Clear();
            form.RegionList.Clear();
            foreach (ozRegionItem region in regions)
            {
                form.RegionList[region.Name] = region;
                form.TC_CodeEditors.TabPages.Add(region.Name, region.Name, 0);
            }
            if (selectFirst && regions.Count > 0)
                form.TC_CodeEditors.SelectedIndex = 0;
            form.AddEvent();
            if (selectFirst && regions.Count > 0)
                OzFormActions.OnTabSelected(form.TC_CodeEditors, null);
        }

        /// <summary>
        /// The region's own text goes into the editor; inherited text is shown in the inherited
        /// panel instead of the editor.
        /// </summary>
        public void FillRegionsText(int nodeId, ozRegionItem region)
        {
            OzFormMain form = Program.ceo.FormMain;
            ozRegionInfo info;
            if (region == null || !Program.ceo.Transport.GetRegionInfo(SiteURL, nodeId, region, out info))
                return;
            form.Editor.Text = info.Inherited ? "" : info.Body;
            form._panelLabell.Text = info.Inherited ? info.Body : "";
            form._panelEditor.Visible = info.Inherited;
            form.Editor.Visible = !info.Inherited;
            if (info.Inherited || string.IsNullOrEmpty(info.Body))
                form.DeActivTabImage();
            else
                form.ActivTabImage();
        }

        public bool SaveRegion(string body)
        {
            OzFormMain form = Program.ceo.FormMain;
            if (!Program.ceo.Transport.SaveRegion(SiteURL, currentNodeId, form.CurrentRegionItem.Name, body))
                return false;
            form.InitialText = body;
            return true;
        }

        /// <summary>
        /// Reloads the tree and expands the ancestors of the moved page, so that it shows.
        /// </summary>
        private void ReloadTree(int movedId)
        {
            OzSitemap sitemap;
            if (!Program.ceo.Transport.GetSitemap(SiteURL, out sitemap))
                return;
            OzFormActions.FillTreeview(sitemap);
            foreach (TreeNode root in Program.ceo.FormMain.treeViewSiteMap.Nodes)
                for (TreeNode node = Program.ceo.FormMain.FindNode(root, movedId.ToString())?.Parent; node != null; node = node.Parent)
                    node.Expand();
        }

        public void NodeMoveUp(int id)
        {
            if (Program.ceo.Transport.MoveUpNode(SiteURL, id))
                ReloadTree(id);
        }

        public void NodeMoveDown(int id)
        {
            if (Program.ceo.Transport.MoveDownNode(SiteURL, id))
                ReloadTree(id);
        }

        public void NodeMove(int parent, int child)
        {
            if (Program.ceo.Transport.MoveNode(SiteURL, parent, child))
                ReloadTree(child);
        }
    }
}
