using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a named set of the cube.
    /// </summary>
    public class NamedSetTreeNode : InfoBaseTreeNode
    {
        public NamedSetTreeNode(NamedSetInfo info)
            : base(info, info.Caption, UriResources.Images.NamedSet16)
        {
        }
    }
}
