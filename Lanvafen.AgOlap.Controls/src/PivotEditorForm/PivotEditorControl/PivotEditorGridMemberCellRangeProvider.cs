/*
 * Supplies the editor's member cell ranges by overriding the CreateMemberCellRange hook. Every
 * member header on the axis is then built as a PivotEditorGridMemberCellRange, and the base layout
 * logic stays unchanged.
 */
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridMemberCellRangeProvider : PivotGridMemberCellRangeProvider
    {
        public PivotEditorGridMemberCellRangeProvider(AxisType axisType)
            : base(axisType)
        {
        }

        protected override MemberCellRange CreateMemberCellRange(AxisType axisType, MemberData memberData, int indexPositionMemberData, int minDepth)
        {
            // Every argument passes through unchanged, including minDepth.
            return new PivotEditorGridMemberCellRange(axisType, memberData, indexPositionMemberData, minDepth);
        }
    }
}
