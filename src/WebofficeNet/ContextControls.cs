using System.Drawing;
using System.Windows.Forms;

namespace WebofficeNet
{
    /// <summary>
    /// The page tree's context menu: its items move the page it was opened on.
    /// </summary>
    public class TreeViewContextControl
    {
        private ContextMenuStrip strip;
        public int NodeId;

        public ContextMenuStrip TreeviewContextMenuStrip
        {
            get { return strip; }
            set
            {
                strip = value;
                strip.Items.Add("Move up", null, (s, e) => Program.ceo.EventDispatcher.onNodeMoveUp(NodeId));
                strip.Items.Add("Move down", null, (s, e) => Program.ceo.EventDispatcher.onNodeMoveDown(NodeId));
            }
        }

        public void Show(string siteUrl, int nodeId, TreeNode node, Point position)
        {
            NodeId = nodeId;
            strip.Show(node.TreeView, position);
        }
    }

    /// <summary>
    /// The code editor's context menu.
    /// </summary>
    public class EditorContextControl
    {
        public ContextMenuStrip EditorContextMenuStrip;
    }
}
