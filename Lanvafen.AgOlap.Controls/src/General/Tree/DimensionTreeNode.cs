using System.Linq;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a dimension; its hierarchies are its child nodes, some of them inside display folders.
    /// </summary>
    public class DimensionTreeNode : InfoBaseTreeNode
    {
        public DimensionTreeNode(DimensionInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// The hierarchy node that a dropped dimension stands for: the first hierarchy among the
        /// child nodes, else the first one found depth-first below them; null while none is loaded.
        /// </summary>
        public HierarchyTreeNode GetDropHierarchyNode()
        {
            return Items.OfType<HierarchyTreeNode>().FirstOrDefault() ?? FindHierarchy(Items);
        }

        private static HierarchyTreeNode FindHierarchy(ItemCollection items)
        {
            foreach (var item in items.OfType<TreeViewItem>())
            {
                var hierarchyNode = item as HierarchyTreeNode ?? FindHierarchy(item.Items);
                if (hierarchyNode != null)
                    return hierarchyNode;
            }
            return null;
        }
    }
}
