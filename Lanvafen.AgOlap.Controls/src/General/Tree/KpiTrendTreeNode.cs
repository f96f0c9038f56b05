/*
 * Makes the tree node for a KPI's trend part; it holds the same KpiInfo as the whole KPI.
 */
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a KPI's trend.
    /// </summary>
    public class KpiTrendTreeNode : KpiTreeNode
    {
        /// <summary>
        /// The caption is the name of KpiType.Trend, taken by the base constructor.
        /// </summary>
        public KpiTrendTreeNode(KpiInfo info)
            : base(info, KpiType.Trend, UriResources.Images.KpiTrend16)
        {
        }
    }
}
