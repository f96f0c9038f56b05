using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a calculated named set defined by the user, shown by its name.
    /// </summary>
    public class CalculatedNamedSetTreeNode : CustomTreeNode
    {
        public CalculatedNamedSetTreeNode(CalculatedNamedSetInfo info)
            : base(info.Name, UriResources.Images.CustomNamedSet16)
        {
            Info = info;
        }

        public CalculatedNamedSetInfo Info { get; private set; }
    }
}
