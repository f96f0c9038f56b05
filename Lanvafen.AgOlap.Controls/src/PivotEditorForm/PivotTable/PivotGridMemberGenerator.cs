/*
 * Produces header cells for one axis: each pooled control receives the MemberData of its
 * MemberCellRange and the axis this generator was built for.
 */
using Lanvafen.Olap.Mdx;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridMemberGenerator : PivotGridMemberGeneratorBase<PivotGridMemberControl>
    {
        public PivotGridMemberGenerator(AxisType axisType)
            : base(axisType)
        {
        }

        protected override PivotGridMemberControl GenerateCellImpl(CellRange cellRange)
        {
            var cellControl = _pool.GetElement(0);
            cellControl.MemberData = ((MemberCellRange) cellRange).MemberData;
            // The axis comes from the constructor, so rows and columns each need their own
            // generator instance.
            cellControl.AxisType = AxisType;
            return cellControl;
        }
    }
}
