using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a member, shown by its caption.
    /// </summary>
    public class MemberLiteTreeNode : CustomTreeNode
    {
        public MemberLiteTreeNode(MemberData info)
            : base(info.Caption, null)
        {
            Info = info;
        }

        public MemberData Info { get; private set; }
    }
}
