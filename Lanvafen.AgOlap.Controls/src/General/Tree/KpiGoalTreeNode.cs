using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Node of a KPI's goal.
    /// </summary>
    public class KpiGoalTreeNode : KpiTreeNode
    {
        public KpiGoalTreeNode(KpiInfo info)
            : base(info, KpiType.Goal, UriResources.Images.KpiGoal16)
        {
        }
    }
}
