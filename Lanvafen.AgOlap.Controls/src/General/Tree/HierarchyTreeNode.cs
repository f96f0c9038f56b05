using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a hierarchy of a dimension.
    /// </summary>
    public class HierarchyTreeNode : InfoBaseTreeNode
    {
        public HierarchyTreeNode(HierarchyInfo info)
            : base(info)
        {
        }
    }
}
