/*
 * Describes a member panel of the pivot grid for one axis type. The constructor builds a member
 * cell generator and a member range provider for that axis. Init forwards the axis data, custom
 * properties, header definitions, grouping flag and sizes to the range provider only.
 * TableDefinition and DefinitionsNames are read back from that same provider.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL.CustomException;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Mdx;

    using garsaNex.UI.Panels.TablePanel;

    #endregion

    public class CellSetPivotEditorGridMemberDefinition : PivotGridMemberPanelDefinition
    {
        protected readonly CellGenerator _cellGenerator;
        protected readonly PivotEditorGridMemberCellRangeProvider _cellRangeProvider;
        private IServiceProvider _serviceProvider;

        public CellSetPivotEditorGridMemberDefinition(AxisType axisType, IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // The range provider and the generator are given the same axis type; the generator
            // also receives the service provider.
            _cellRangeProvider = new PivotEditorGridMemberCellRangeProvider(axisType);
            _cellGenerator = new PivotEditorGridMemberGenerator(axisType, serviceProvider);
        }

        public override CellGenerator CellGenerator
        {
            get
            {
                return _cellGenerator;
            }
        }

        public override ICellRangeProvider CellRangeProvider
        {
            get 
            { 
                return _cellRangeProvider;
            }
        }

        public override TableDefinitionView TableDefinition
        {
            get
            {
                // Not a stored field: each read returns the range provider's current Definition,
                // the object that Init configures.
                return _cellRangeProvider.Definition;
            }
        }

        /// <summary>
        /// Имена иерархий, определенных на оси.
        /// </summary>
        public IEnumerable<string> DefinitionsNames
        {
            get
            {
                return _cellRangeProvider.DefinitionsNames;
            }
        }

        public void Init(AxisData axisData, List<HierarchyCustomProperties> hierarchyCustomProps,
            List<HeaderDefinition> definitions, bool groupMembers, float columnWidth, float rowHeight)
        {
            // Only the range provider is reconfigured; the cell generator keeps what it was given
            // in the constructor.
            _cellRangeProvider.Init(axisData, hierarchyCustomProps, definitions, groupMembers, columnWidth, rowHeight);
        }
    }
}
