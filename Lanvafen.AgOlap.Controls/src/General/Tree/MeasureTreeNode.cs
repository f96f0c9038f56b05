using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a measure.
    /// </summary>
    public class MeasureTreeNode : InfoBaseTreeNode
    {
        public MeasureTreeNode(MeasureInfo info)
            : base(info)
        {
        }
    }
}
