/*
 * Produces the member cells for one pivot axis in the editor. Each control comes from the
 * inherited pool and is given the axis and the service provider passed at construction.
 */
using System;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Mdx;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridMemberGenerator : PivotGridMemberGeneratorBase<PivotEditorGridMemberControl>
    {
        private IServiceProvider _serviceProvider;

        public PivotEditorGridMemberGenerator(AxisType axisType, IServiceProvider serviceProvider)
            : base(axisType)
        {
            _serviceProvider = serviceProvider;
        }


        protected override PivotEditorGridMemberControl GenerateCellImpl(CellRange cellRange)
        {
            // Every cell is taken from pool id 0, whatever the range.
            var cell = _pool.GetElement(0);
            cell.AxisType = AxisType;
            cell.ServiceProvider = _serviceProvider;
            return cell;
        }
    }
}
