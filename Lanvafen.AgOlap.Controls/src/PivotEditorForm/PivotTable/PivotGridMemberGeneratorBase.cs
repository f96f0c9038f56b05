/*
 * Base for member cell generators; it records the pivot axis the cells belong to. The cell type
 * must be a cell range control with a parameterless constructor.
 */
using Lanvafen.Olap.Mdx;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public abstract class PivotGridMemberGeneratorBase<T> : CellGeneratorBase<T>
        where T : PivotGridCellRangeControl, new() 
    {
        private readonly AxisType _axisType;

        public PivotGridMemberGeneratorBase(AxisType axisType)
        {
            _axisType = axisType;
        }

        public AxisType AxisType
        {
            get { return _axisType; }
        }
    }
}
