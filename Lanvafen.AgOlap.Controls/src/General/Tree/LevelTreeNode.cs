using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a level of a hierarchy.
    /// </summary>
    public class LevelTreeNode : InfoBaseTreeNode
    {
        public LevelTreeNode(LevelInfo info)
            : base(info)
        {
        }
    }
}
