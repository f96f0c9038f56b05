/*
 * Produces grid cell controls for data ranges: each call takes a control from the pool, binds it
 * to the range's cell data, and hands it the service provider given at construction.
 */
using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;


    public class PivotEditorGridCellGenerator : CellGeneratorBase<PivotEditorGridCellControl>
    {
        private readonly IServiceProvider _serviceProvider;


        public PivotEditorGridCellGenerator(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        protected override PivotEditorGridCellControl GenerateCellImpl(garsaNex.UI.Panels.TablePanel.CellRange cellRange)
        {
            PivotEditorGridCellControl cell = _pool.GetElement(0);
            cell.CellData = ((DataCellRange) cellRange).CellData;
            cell.ServiceProvider = _serviceProvider;
            return cell;
        }
    }
}
