using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a calculated member defined by the user, shown by its name.
    /// </summary>
    public class CalculatedMemberTreeNode : CustomTreeNode
    {
        public CalculatedMemberTreeNode(CalcMemberInfo info)
            : base(info.Name, UriResources.Images.CustomMeasure16)
        {
            Info = info;
        }

        public CalcMemberInfo Info { get; private set; }
    }
}
