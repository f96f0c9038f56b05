using System.Windows.Media;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a whole KPI, and the base of the nodes of its parts (value, goal, status, trend),
    /// which hold the same KpiInfo.
    /// </summary>
    public class KpiTreeNode : InfoBaseTreeNode
    {
        public KpiTreeNode(KpiInfo info)
            : base(info, info.Caption, UriResources.Images.Kpi16)
        {
        }

        /// <summary>
        /// A part's node, named after the part.
        /// </summary>
        protected KpiTreeNode(KpiInfo info, KpiType part, ImageSource icon)
            : base(info, part.ToString(), icon)
        {
        }
    }
}
