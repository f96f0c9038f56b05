using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Mdx;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// The pivot editor grid's controller: lays out its four panels (column members, row members, the
    /// row members' headers and the data cells) from the cell set, the shown custom properties and the
    /// header definitions, keeps the data cells' widths and heights in line with the member panels, and
    /// raises Initialized after each layout.
    /// </summary>
    public class PivotEditorFormGridController : IPivotGridController
    {
        private const float DefaultColumnWidth = 60f;
        private const float DefaultRowHeight = 24f;

        private readonly PivotEditorServiceProvider _serviceProvider = new PivotEditorServiceProvider();
        private readonly PivotGridScrollController _scrollController = new PivotGridScrollController();
        private readonly CellSetPivotEditorGridMemberDefinition _columnsDefinition;
        private readonly CellSetPivotEditorGridMemberDefinition _rowsDefinition;
        private readonly CellSetPivotEditorGridMemberHeaderDefinition _rowMemberHeaderDefinition;
        private readonly CellSetPivotEditorGridCellsDefinition _cellsDefinition;
        private PivotEditorControlHeaderDefinitions _headerDefinitions = new PivotEditorControlHeaderDefinitions();
        private List<HierarchyCustomProperties> _customProperties;
        private CellSetData _cellSetData;
        private bool _groupMembers;

        public PivotEditorFormGridController()
        {
            _columnsDefinition = new CellSetPivotEditorGridMemberDefinition(AxisType.Columns, _serviceProvider);
            _rowsDefinition = new CellSetPivotEditorGridMemberDefinition(AxisType.Rows, _serviceProvider);
            _rowMemberHeaderDefinition = new CellSetPivotEditorGridMemberHeaderDefinition(Orientation.Horizontal, _serviceProvider);
            _cellsDefinition = new CellSetPivotEditorGridCellsDefinition(_serviceProvider);
        }

        /// <summary>
        /// Occurs when the panels have been laid out anew.
        /// </summary>
        public event EventHandler Initialized;

        /// <summary>
        /// The services the grid's cells and members look up; a PivotEditorServiceProvider.
        /// </summary>
        public IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }

        public PivotGridScrollController ScrollController
        {
            get { return _scrollController; }
        }

        public CellSetPivotEditorGridMemberDefinition ColumnsDefinition
        {
            get { return _columnsDefinition; }
        }

        public CellSetPivotEditorGridMemberDefinition RowsDefinition
        {
            get { return _rowsDefinition; }
        }

        public CellSetPivotEditorGridCellsDefinition CellsDefinition
        {
            get { return _cellsDefinition; }
        }

        public PivotEditorSizeDefinition SizeDefinition { get; set; }

        /// <summary>
        /// Which hierarchies and custom properties each area shows; null stands for none hidden.
        /// </summary>
        public PivotEditorControlHeaderDefinitions HeaderDefinitions
        {
            get { return _headerDefinitions; }
            set { _headerDefinitions = value ?? new PivotEditorControlHeaderDefinitions(); }
        }

        /// <summary>
        /// Whether the same member in neighbouring positions shows as one merged header.
        /// </summary>
        public bool GroupMembers
        {
            get { return _groupMembers; }
            set
            {
                if (_groupMembers == value)
                    return;
                _groupMembers = value;
                InitDefinitions(true, null);
            }
        }

        /// <summary>
        /// The data shown; setting it lays the panels out, keeping the sizes of the headers that stay.
        /// </summary>
        public CellSetData CellSetData
        {
            get { return _cellSetData; }
            set
            {
                _cellSetData = value;
                InitDefinitions(true, null);
            }
        }

        /// <summary>
        /// Shows the given custom properties beside their hierarchies' members.
        /// </summary>
        public void SetCustomProperties(List<HierarchyCustomProperties> customProperties)
        {
            _customProperties = customProperties;
            InitDefinitions(true, null);
        }

        /// <summary>
        /// Lays the panels out from the cell set (nothing happens without one). The member headers get
        /// headerSize where it names them, else with keepSize the sizes they had, else the default
        /// sizes; the data cells and the row members' headers follow the member panels.
        /// </summary>
        public void InitDefinitions(bool keepSize, PivotGridHeaderSizeDescription headerSize)
        {
            if (_cellSetData == null)
                return;

            if (headerSize == null && keepSize)
                headerSize = new PivotGridHeaderSizeDescription(GetMemberProvider(_columnsDefinition).GetSize(), GetMemberProvider(_rowsDefinition).GetSize());

            _headerDefinitions.ColumnAreaDefinition = _headerDefinitions.ColumnAreaDefinition ?? new List<HeaderDefinition>();
            _headerDefinitions.RowAreaDefinition = _headerDefinitions.RowAreaDefinition ?? new List<HeaderDefinition>();
            AxisData columnAxis = _cellSetData.Axes[0];
            AxisData rowAxis = _cellSetData.Axes[1];

            _columnsDefinition.Init(columnAxis, _customProperties, _headerDefinitions.ColumnAreaDefinition, _groupMembers, DefaultColumnWidth, DefaultRowHeight);
            _rowsDefinition.Init(rowAxis, _customProperties, _headerDefinitions.RowAreaDefinition, _groupMembers, DefaultColumnWidth, DefaultRowHeight);
            _rowMemberHeaderDefinition.Init(rowAxis, _customProperties, _headerDefinitions.RowAreaDefinition, DefaultColumnWidth, DefaultRowHeight);
            AddMissingDefinitions(_headerDefinitions.ColumnAreaDefinition, _columnsDefinition.DefinitionsNames);
            AddMissingDefinitions(_headerDefinitions.RowAreaDefinition, _rowsDefinition.DefinitionsNames);
            if (headerSize != null)
            {
                GetMemberProvider(_columnsDefinition).SetSize(headerSize.ColumnsSize);
                GetMemberProvider(_rowsDefinition).SetSize(headerSize.RowsSize);
            }

            _cellsDefinition.CellRangeProvider.Init(_cellSetData);
            TableDefinitionView cells = _cellsDefinition.TableDefinition;
            cells.Resize(columnAxis.Positions.Count, rowAxis.Positions.Count, DefaultColumnWidth, DefaultRowHeight);
            TableDefinitionView columns = _columnsDefinition.TableDefinition;
            TableDefinitionView rows = _rowsDefinition.TableDefinition;
            TableDefinitionView rowHeaders = _rowMemberHeaderDefinition.TableDefinition;
            for (int i = 0; i < cells.ColumnsCount && i < columns.ColumnsCount; i++)
                cells.SetColumnWidth(i, columns.GetColumnWidth(i));
            for (int i = 0; i < cells.RowsCount && i < rows.RowsCount; i++)
                cells.SetRowHeight(i, rows.GetRowHeight(i));
            for (int i = 0; i < rowHeaders.ColumnsCount && i < rows.ColumnsCount; i++)
                rowHeaders.SetColumnWidth(i, rows.GetColumnWidth(i));

            var handler = Initialized;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static PivotGridMemberCellRangeProvider GetMemberProvider(CellSetPivotEditorGridMemberDefinition definition)
        {
            return (PivotGridMemberCellRangeProvider)definition.CellRangeProvider;
        }

        /// <summary>
        /// Gives every hierarchy and custom property of the area a definition (shown), so that the
        /// definitions dialog lists them all.
        /// </summary>
        private static void AddMissingDefinitions(List<HeaderDefinition> definitions, IEnumerable<string> names)
        {
            foreach (string name in names.Where(n => definitions.All(d => d.Name != n)).ToList())
                definitions.Add(new HeaderDefinition { Name = name });
        }

        #region IPivotGridController

        IPivotGridPanelDescription IPivotGridController.ColumnMembersDefinition
        {
            get { return _columnsDefinition; }
        }

        IPivotGridPanelDescription IPivotGridController.RowMembersDefinition
        {
            get { return _rowsDefinition; }
        }

        IPivotGridPanelDescription IPivotGridController.CellsDefinition
        {
            get { return _cellsDefinition; }
        }

        IPivotGridPanelDescription IPivotGridController.RowMemberHeaderDefinition
        {
            get { return _rowMemberHeaderDefinition; }
        }

        #endregion
    }
}
