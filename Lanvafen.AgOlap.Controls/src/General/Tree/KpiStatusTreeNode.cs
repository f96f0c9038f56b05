/*
 * Makes the tree node for a KPI's status part; it holds the same KpiInfo as the whole KPI.
 */
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a KPI's status.
    /// </summary>
    public class KpiStatusTreeNode : KpiTreeNode
    {
        /// <summary>
        /// The caption is the name of KpiType.Status, taken by the base constructor.
        /// </summary>
        public KpiStatusTreeNode(KpiInfo info)
            : base(info, KpiType.Status, UriResources.Images.KpiStatus16)
        {
        }
    }
}
