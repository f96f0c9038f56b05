/*
 * Describes the data-cell area of the pivot grid. It pairs a cell generator built from the service
 * provider with a data-cell range provider and a table definition created with fixed arguments.
 * All three objects are created once per instance, and every getter returns the same object.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    #region Using Directives

    using System;
    using System.Linq;

    using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL.CustomException;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
    using Lanvafen.Olap.Core.Data;

    using garsaNex.UI.Panels.TablePanel;

    #endregion

    public class CellSetPivotEditorGridCellsDefinition : IPivotGridPanelDescription
    {
        protected readonly PivotEditorGridCellGenerator _dataCellGenerator;
        protected readonly TableDefinitionView _cellsDefinition = new TableDefinitionView(0, 0, 60, 24, TableBorder.All);
        protected readonly PivotEditorDataCellRangeProvider _cellsRangeProvider = new PivotEditorDataCellRangeProvider();
        private IServiceProvider _serviceProvider;


        public CellSetPivotEditorGridCellsDefinition(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // The service provider is passed on to the generator here; this is the generator's
            // only input from this class.
            _dataCellGenerator = new PivotEditorGridCellGenerator(serviceProvider);
        }

        public PivotEditorGridCellGenerator CellGenerator
        {
            get { return _dataCellGenerator; }
        }

        public PivotEditorDataCellRangeProvider CellRangeProvider
        {
            get { return _cellsRangeProvider; }
        }

        #region Implementation of IPivotGridPanelDescription

        /// <summary>
        /// The explicit interface members hand out the same objects as the public properties. Code
        /// that uses the interface sees the base types, and code that uses this class sees the
        /// concrete ones.
        /// </summary>
        CellGenerator IPivotGridPanelDescription.CellGenerator
        {
            get { return CellGenerator; }
        }

        ICellRangeProvider IPivotGridPanelDescription.CellRangeProvider
        {
            get { return CellRangeProvider; }
        }

        #endregion

        public TableDefinitionView TableDefinition
        {
            get { return _cellsDefinition; }
        }
    }
}
