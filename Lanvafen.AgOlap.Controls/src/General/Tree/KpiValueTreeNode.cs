/*
 * Makes the tree node for a KPI's value part; it holds the same KpiInfo as the whole KPI.
 */
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a KPI's value.
    /// </summary>
    public class KpiValueTreeNode : KpiTreeNode
    {
        /// <summary>
        /// The caption is the name of KpiType.Value, taken by the base constructor.
        /// </summary>
        public KpiValueTreeNode(KpiInfo info)
            : base(info, KpiType.Value, UriResources.Images.KpiValue16)
        {
        }
    }
}
