/*
 * Member header range for the editor grid that passes axis, member data, position index and
 * minimum depth to MemberCellRange unchanged.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using PivotTable;
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Mdx;

    
    public class PivotEditorGridMemberCellRange : MemberCellRange
    {
        public PivotEditorGridMemberCellRange(
            AxisType axisType, MemberData memberData, int indexPositionMemberData, int minDepth)
            : base(axisType, memberData, indexPositionMemberData, minDepth)
        {
            
        }
    }
}
