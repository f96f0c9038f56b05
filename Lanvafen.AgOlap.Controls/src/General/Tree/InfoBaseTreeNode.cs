using System.Windows.Media;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node that shows a cube metadata object, by its caption and icon, and holds it as Info.
    /// </summary>
    public class InfoBaseTreeNode : CustomTreeNode
    {
        public InfoBaseTreeNode(InfoBase info)
            : this(info, info.Caption, OlapInfoIconHelper.GetIcon(info))
        {
        }

        protected InfoBaseTreeNode(InfoBase info, string text, ImageSource icon)
            : base(text, icon)
        {
            Info = info;
        }

        public InfoBase Info { get; private set; }
    }
}
