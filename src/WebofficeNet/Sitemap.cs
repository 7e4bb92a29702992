/*
 * Builds a tree of named items keyed by integer ID, with the root stored under 0. A child may be
 * added before its parent: the unknown parent gets an unnamed placeholder, which is attached to
 * the tree once it is added itself. Adding an existing ID again moves it and renames it.
 */
using System.Collections.Generic;

namespace WebofficeNet
{
    public class OzSitemap
    {
        public OzSitemapItem Root;
        private Dictionary<int, OzSitemapItem> nodes;

        public OzSitemap()
        {
            Root = new OzSitemapItem(-1, 0, "root");
            nodes = new Dictionary<int, OzSitemapItem>();
            nodes.Add(0, Root);
        }

        public void AddItem(int parentId, int Id, string name)
        {
            if (!nodes.ContainsKey(parentId))
            {
                nodes.Add(parentId, new OzSitemapItem(0, parentId, ""));
            }
            OzSitemapItem parent = nodes[parentId];

            if (!nodes.ContainsKey(Id))
            {
                nodes.Add(Id, new OzSitemapItem(parentId, Id, name));                
            }
            OzSitemapItem item = nodes[Id];
            // For a new item this Remove finds nothing. For an existing one it detaches the item
            // from its old parent, so AddItem(3, 7, "x") followed by AddItem(4, 7, "x") leaves 7
            // only under 4.
            if (nodes.ContainsKey(item.Parent))
                nodes[item.Parent].Children.Remove(item);
            item.Parent = parentId;
            item.Name = name;
            parent.Children.Add(item);
        }
    }

    public class OzSitemapItem
    {
        public List<OzSitemapItem> Children;
        public string Name;
        public int ID;
        public int Parent;

        public OzSitemapItem(int parent, int id, string name)
        {
            Parent = parent;
            ID = id;
            Name = name;
            Children = new List<OzSitemapItem>();
        }

        public override string ToString()
        {
            return Name + "." + ID.ToString() + "; Parent: " + Parent.ToString();
        }

    }
}
