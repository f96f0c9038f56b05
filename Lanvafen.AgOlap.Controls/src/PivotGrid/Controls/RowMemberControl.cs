using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// A header of the pivot grid's rows.
    /// </summary>
    public class RowMemberControl : MemberControl
    {
        public RowMemberControl(MemberInfo member)
            : base(member)
        {
        }
    }
}
