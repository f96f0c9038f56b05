/*
 * Describes one member-axis panel of the pivot grid. The constructor builds a
 * PivotGridMemberCellRangeProvider and a PivotGridMemberGenerator for the same axis type. Init
 * passes axis data, hierarchy custom properties, header definitions, the grouping flag and sizes
 * to the provider. The overridden properties expose the generator, and the provider together with
 * its table definition, to the grid.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using System.Collections.Generic;
    using System.Linq;

    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Mdx;
    using garsaNex.UI.Panels.TablePanel;

    /// <summary>
    /// Описывает одну ось оси (панель с элементами измерений)
    /// </summary>
    public class CellSetPivotGridMemberDefinition : PivotGridMemberPanelDefinition
    {
        #region Fields 

        /// <summary>
        /// Генератор ячеек CellRange для достраниц
        /// </summary>
        protected readonly CellGenerator _cellGenerator;

        /// <summary>
        /// Провайдер ячеек для генератора <see cref="_cellGenerator"/>
        /// </summary>
        protected readonly PivotGridMemberCellRangeProvider _cellRangeProvider;

        #endregion

        #region  Init

        public CellSetPivotGridMemberDefinition(AxisType axisType)
        {
            _cellRangeProvider = new PivotGridMemberCellRangeProvider(axisType);
            _cellGenerator = new PivotGridMemberGenerator(axisType);
        }

        public void Init(
            AxisData axisData,
            List<HierarchyCustomProperties> hierarchyCustomProps, 
            List<HeaderDefinition> definitions,
            bool groupMembers, 
            float columnWidth, 
            float rowHeight)
        {
            // An axis without positions skips provider initialisation, so the definition keeps the
            // state left by construction or an earlier Init.
            if (!axisData.Positions.Any())
            {
                return;
            }

            _cellRangeProvider.Init(axisData, hierarchyCustomProps, definitions, groupMembers, columnWidth, rowHeight);
        }

        #endregion

        #region IPivotGridPanelDefinition Members

        /// <summary>
        /// Генератор ячеек <see cref="ICellRangeProvider"/> для достраниц
        /// </summary>
        public override CellGenerator CellGenerator
        {
            get { return _cellGenerator; }
        }

        /// <summary>
        /// Описание таблицы
        /// </summary>
        public override TableDefinitionView TableDefinition
        {
            // Comes from the provider, so it reflects the last Init that ran past the empty-axis
            // check.
            get { return _cellRangeProvider.Definition; }
        }

        public override ICellRangeProvider CellRangeProvider
        {
            get { return _cellRangeProvider; }
        }

        #endregion
    }
}
