/*
 * Describes the header-description panel of the pivot grid for one orientation. It combines a
 * parameterless member header generator with a header description range provider that Init
 * configures. Unlike the member definition, Init takes no grouping flag.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
    using Lanvafen.Olap.Core.Data;

    using garsaNex.UI.Panels.TablePanel;

    public class CellSetPivotEditorGridMemberHeaderDefinition : IPivotGridPanelDescription
    {
        protected readonly PivotEditorGridMemberHeaderGenerator _cellGenerator;
        protected readonly PivotGridHeaderDescriptionCellRangeProvider _cellRangeProvider;
        private IServiceProvider _serviceProvider;


        public CellSetPivotEditorGridMemberHeaderDefinition(Orientation orientation, IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _cellGenerator = new PivotEditorGridMemberHeaderGenerator();
            // Only the range provider depends on orientation; the generator is built without
            // arguments.
            _cellRangeProvider = new PivotGridHeaderDescriptionCellRangeProvider(orientation);
        }

        public void Init(AxisData axisData, List<HierarchyCustomProperties> hierarchyCustomProps, List<HeaderDefinition> definitions, float columnWidth, float rowHeight)
        {
            _cellRangeProvider.Init(axisData, hierarchyCustomProps, definitions, columnWidth, rowHeight);
        }

        #region Implementation of IPivotGridPanelDescription

        /// <summary>
        /// The members are virtual, so a subclass can substitute its own range provider, generator
        /// or table definition. TableDefinition otherwise reads the range provider's Definition on
        /// each access.
        /// </summary>
        public virtual ICellRangeProvider CellRangeProvider
        {
            get { return _cellRangeProvider; }
        }

        public virtual CellGenerator CellGenerator
        {
            get { return _cellGenerator; }
        }

        public virtual TableDefinitionView TableDefinition
        {
            get {return _cellRangeProvider.Definition;}
        }

        #endregion
    }
}
