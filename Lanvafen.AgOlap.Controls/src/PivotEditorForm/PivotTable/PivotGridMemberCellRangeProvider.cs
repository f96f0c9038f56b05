/*
 * Lays out the header cells of one pivot axis as a grid of cell ranges. Init turns the axis's
 * hierarchies and their custom properties into a list of definitions, some of them hidden. It then
 * walks the positions, creating one member range per hierarchy and one property range per custom
 * property, and merges repeats into spans when grouping is on. Every grid slot a range covers
 * points at that same range object, which EnumerateCellRanges reads back without duplicates. Init
 * also gives each column and row a string ID, so GetSize and SetSize can save and restore sizes by
 * ID; both do nothing until Init has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Mdx;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridMemberCellRangeProvider : ICellRangeProvider
    {
        private readonly AxisType _axisType;
        private readonly TableDefinitionView _definition;

        /// <summary>
        /// Captions of all definitions, hidden ones included, in definition-index order: each
        /// hierarchy followed by its custom property names.
        /// </summary>
        private List<string> _definitionsNames;

        /// <summary>
        /// Indexed [column, row]; a spanning range is stored in every slot it covers.
        /// </summary>
        private HeaderCellRange[,] _memberCellRanges;
        /// <summary>
        /// Maps grid indexes to string IDs; it stays null until Init, which is the test GetSize and
        /// SetSize make.
        /// </summary>
        private TableDefinitionMap _tableMap;

        /// <summary>
        /// For each definition index, its index among the visible definitions; a hidden definition
        /// holds the index the next visible one will take.
        /// </summary>
        private List<int> _visibleDefinitionMap;
        private List<bool> _visibleDefinitions;

        public PivotGridMemberCellRangeProvider(AxisType axisType)
        {
            _axisType = axisType;
            // Bottom and right borders always, plus the top on the row axis or the left on the
            // column axis.
            _definition = new TableDefinitionView(0, 0, 60f, 24f,
                TableBorder.Bottom | TableBorder.Right |
                (axisType == AxisType.Rows ? TableBorder.Top : TableBorder.Left));
        }

        public TableDefinitionView Definition
        {
            get { return _definition; }
        }

        public IEnumerable<string> DefinitionsNames
        {
            get { return _definitionsNames; }
        }

        /// <summary>
        /// Records each width and height under its ID rather than its index, so SetSize can reapply
        /// them after a later Init has changed the grid.
        /// </summary>
        public CellSetTableDefinitionSize GetSize()
        {
            var size = new CellSetTableDefinitionSize();

            if (_tableMap == null)
                return size;

            for (int i = 0; i < _definition.ColumnsCount; i++)
            {
                size.SetColumnWidth(_tableMap.GetColumnID(i), _definition.GetColumnWidth(i));
            }

            for (int i = 0; i < _definition.RowsCount; i++)
            {
                size.SetRowHeight(_tableMap.GetRowID(i), _definition.GetRowHeight(i));
            }

            return size;
        }

        /// <summary>
        /// Rebuilds all layout state. Each position's members must line up by index with
        /// axisData.Hierarchies, because the member in slot j uses hierarchyStart[j] for its place.
        /// </summary>
        public void Init(AxisData axisData, List<HierarchyCustomProperties> hierarchyCustomProps,
            List<HeaderDefinition> definitions, bool groupMembers, float columnWidth, float rowHeight)
        {
            _tableMap = new TableDefinitionMap();
            _definitionsNames = new List<string>();

            // Without definitions, every hierarchy and property is visible.
            definitions = definitions ?? new List<HeaderDefinition>();
            int index = 0, headerCount = 0;
            // A null list falls back to empty maps; ToDictionary throws if a hierarchy unique
            // name, or below a member unique name, appears twice.
            var hierarchyCustomPropsMap =
                hierarchyCustomProps.Return(hc => hc.ToDictionary(h => h.HierarchyUniqueName, h => h),
                    new Dictionary<string, HierarchyCustomProperties>());
            var memberCustomPropsMap =
                hierarchyCustomProps.Return(hc => hc.SelectMany(h => h.MemberProps).ToDictionary(m => m.UniqueNameMemberData, m => m.CustomProps),
                    new Dictionary<string, Dictionary<string, string>>());
            int[] hierarchyStart = new int[axisData.Hierarchies.Count];
            // Hidden entries are matched by name against hierarchy captions and property names.
            var invisibleHierarchies = definitions.Where(d => !d.IsVisible).Select(d => d.Name).ToList();
            _visibleDefinitionMap = new List<int>();
            _visibleDefinitions = new List<bool>();
            int visIndex = 0;

            // Smallest level depth per hierarchy across all members, later passed as minDepth:
            // members at depths 2, 3 and 4 of one hierarchy give 2.
            var hierarchyBaseLevelMap = new Dictionary<string, int>();
            foreach (var p in axisData.Members.Values)
            {
                string uname = p.HierarchyUniqueName;
                if (!hierarchyBaseLevelMap.ContainsKey(uname))
                    hierarchyBaseLevelMap[uname] = p.LevelDepth;
                else
                    hierarchyBaseLevelMap[uname] = Math.Min(hierarchyBaseLevelMap[uname], p.LevelDepth);
            }

            foreach (var hierarchy in axisData.Hierarchies)
            {
                // Records where each hierarchy's definitions begin. If H1 has properties p and q
                // and H2 has none, H1 is at 0, p at 1, q at 2 and H2 at 3.
                hierarchyStart[headerCount] = index;
                string Id = hierarchy.UniqueName;
                bool isVisible = !invisibleHierarchies.Contains(hierarchy.Caption);
                _definitionsNames.Add(hierarchy.Caption);
                _visibleDefinitionMap.Add(visIndex);
                _visibleDefinitions.Add(isVisible);
                if (isVisible)
                {
                    // Definition IDs go on the flipped dimension, opposite the one where the
                    // position IDs below are set.
                    SetDefinitionId(_axisType.Flip(), visIndex, Id);
                    visIndex++;
                }

                index++;
                headerCount++;

                var customProps = hierarchyCustomPropsMap.GetValueOrDefault(Id, null);

                if (customProps != null)
                {
                    foreach (string prop in customProps.CustomProperties)
                    {
                        isVisible = !invisibleHierarchies.Contains(prop);
                        _definitionsNames.Add(prop);
                        _visibleDefinitionMap.Add(visIndex);
                        _visibleDefinitions.Add(isVisible);
                        if (isVisible)
                        {
                            // A property ID joins the hierarchy unique name and the property name,
                            // so equal property names stay distinct between hierarchies.
                            SetDefinitionId(_axisType.Flip(), visIndex, Id + prop);
                            visIndex++;
                        }

                        index++;
                    }
                }
            }

            // Columns lay positions out across columns and definitions down rows, as the data cells
            // lie below them. Rows do the reverse.
            var visibleDefinitionsCount = _visibleDefinitions.Count(i => i);
            // Any axis value other than Rows or Columns leaves both counts unchanged.
            switch (_axisType)
            {
                case AxisType.Rows:
                    ColumnCount = visibleDefinitionsCount;
                    RowCount = axisData.Positions.Count;
                    break;
                case AxisType.Columns:
                    ColumnCount = axisData.Positions.Count;
                    RowCount = visibleDefinitionsCount;
                    break;
            }

            _memberCellRanges = new HeaderCellRange[ColumnCount, RowCount];

            _definition.Resize(ColumnCount, RowCount, columnWidth, rowHeight);

            // One entry per member slot: the member ID last placed there and its range, where -1
            // means there is nothing to merge with.
            var lastPositions = new List<Tuple<int, MemberCellRange>>();
            for (int i = 0; i < index; i++)
                lastPositions.Add(Tuple.Create(-1, (MemberCellRange)null));

            // The property ranges belonging to each slot's current member range, reused when that
            // range grows.
            var properties = new List<List<PropertyCellRange>>();
            for (int i = 0; i < headerCount; i++)
                properties.Add(null);
            for (int i = 0; i < axisData.Positions.Count; i++)
            {
                var position = axisData.Positions[i];

                string positionUniqueId = "";
                for (int j = 0; j < position.Members.Count; j++)
                {
                    var member = position.Members[j];
                    MemberCellRange memberRange = lastPositions[j].Item2;
                    MemberData md = axisData.Members[member.Id];
                    HierarchyCustomProperties customProps = hierarchyCustomPropsMap.GetValueOrDefault(md.HierarchyUniqueName, null);
                    int hierarchyIndex = hierarchyStart[j];
                    // The position ID joins the unique names of all its members and is set once
                    // the last member is reached.
                    positionUniqueId += md.UniqueName;
                    if (j == position.Members.Count - 1)
                    {
                        SetDefinitionId(_axisType, i, positionUniqueId);
                    }

                    // A new range starts when grouping is off or the member differs from the one
                    // in the same slot of the previous position. Otherwise the existing range and
                    // its property ranges each grow by one.
                    if (!groupMembers || member.Id != lastPositions[j].Item1)
                    {
                        memberRange = InitCellRange(CreateMemberCellRange(_axisType, md, j, hierarchyBaseLevelMap[md.HierarchyUniqueName]), i, hierarchyIndex);
                        var propertyRanges = new List<PropertyCellRange>();
                        properties[j] = propertyRanges;
                        if (customProps != null)
                        {
                            var memberProps = memberCustomPropsMap.GetValueOrDefault(md.UniqueName, null);
                            var localPositionDataIndex = i;
                            var localDefinitionIndex = hierarchyIndex;
                            // Each custom property gets a range at the definition index after the
                            // hierarchy's, holding this member's value for it, or null when none
                            // is recorded.
                            propertyRanges.AddRange(customProps.CustomProperties.Select((propertyName, iProp) =>
                                InitCellRange(
                                    new PropertyCellRange(memberProps.Return(
                                        m => m.GetValueOrDefault(propertyName, null), null)),
                                    localPositionDataIndex, localDefinitionIndex + iProp + 1)));
                        }
                        lastPositions[j] = Tuple.Create(member.Id, memberRange);
                        // Clearing the inner slots stops an inner member from merging across a
                        // change in an outer one: positions (A,x),(B,x) give two x ranges, not one
                        // spanning both.
                        for (int k = j + 1; k < position.Members.Count; k++)
                            lastPositions[k] = Tuple.Create(-1, (MemberCellRange)null);
                    }
                    else
                    {
                        IncrementCellRangeSpan(memberRange);
                        foreach (var propertyRange in properties[j])
                            IncrementCellRangeSpan(propertyRange);
                    }
                    
                    // This runs for merged positions too, so the slot for position i points at the
                    // shared range.
                    AddMemberCellRange(i, hierarchyIndex, lastPositions[j].Item2);
                    for (int k = 0; k < properties[j].Count; k++)
                        AddMemberCellRange(i, hierarchyIndex + k + 1, properties[j][k]);
                }
            }
        }

        /// <summary>
        /// Applies saved sizes by ID; an ID that no longer maps to a column or row is ignored.
        /// </summary>
        public void SetSize(CellSetTableDefinitionSize definitionSize)
        {
            if (_tableMap == null)
                return;

            foreach (string id in definitionSize.ColumnIDCollection)
            {
                var column = _tableMap.GetColumn(id);
                if (column != null)
                    _definition.SetColumnWidth(column.Value, definitionSize.GetColumnWidth(id));
            }

            foreach (string id in definitionSize.RowIDCollection)
            {
                var row = _tableMap.GetRow(id);
                if (row != null)
                    _definition.SetRowHeight(row.Value, definitionSize.GetRowHeight(id));
            }
        }

        /// <summary>
        /// Hook for subclasses to supply their own range type; minDepth is the hierarchy's smallest
        /// level depth on this axis.
        /// </summary>
        protected virtual MemberCellRange CreateMemberCellRange(AxisType axisType, MemberData memberData,
            int indexPositionMemberData, int minDepth)
        {
            return new MemberCellRange(axisType, memberData, indexPositionMemberData, minDepth);
        }

        /// <summary>
        /// Hidden definitions store nothing. On the row axis a visible definition sets the column
        /// and the position sets the row; the column axis does the reverse.
        /// </summary>
        private void AddMemberCellRange(int positionDataIndex, int memberDataIndex, HeaderCellRange cellRange)
        {
            if (!_visibleDefinitions[memberDataIndex])
                return;

            switch (_axisType)
            {
                case AxisType.Rows:
                    _memberCellRanges[_visibleDefinitionMap[memberDataIndex], positionDataIndex] = cellRange;
                    break;
                case AxisType.Columns:
                    _memberCellRanges[positionDataIndex, _visibleDefinitionMap[memberDataIndex]] = cellRange;
                    break;
            }
        }

        private void IncrementCellRangeSpan(CellRange cellRange)
        {
            // On the column axis positions run along columns, so a merge widens the range; on the
            // row axis it lengthens it.
            if (_axisType == AxisType.Columns)
                cellRange.ColumnSpan += 1;
            else
                cellRange.RowSpan += 1;
        }

        /// <summary>
        /// Places a range on a single cell with both spans reset to 1; the definition gives the
        /// column on the row axis and the row on the column axis.
        /// </summary>
        private T InitCellRange<T>(T cellRange, int positionDataIndex, int memberDataIndex) where T : CellRange
        {
            bool isRow = _axisType == AxisType.Rows;
            cellRange.Column = isRow 
                ? _visibleDefinitionMap[memberDataIndex] 
                : positionDataIndex;
            cellRange.Row = isRow
                ? positionDataIndex 
                : _visibleDefinitionMap[memberDataIndex];
            cellRange.RowSpan = 1;
            cellRange.ColumnSpan = 1;
            return cellRange;
        }

        /// <summary>
        /// Any other axis value sets no ID.
        /// </summary>
        private void SetDefinitionId(AxisType axisType, int definitionIndex, string Id)
        {
            switch (axisType)
            {
                case AxisType.Columns:
                    _tableMap.SetColumnID(definitionIndex, Id);
                    break;
                case AxisType.Rows:
                    _tableMap.SetRowID(definitionIndex, Id);
                    break;
            }
        }

        #region ICellRangeProvider Members

        public int ColumnCount { get; private set; }

        /// <summary>
        /// Gathers the ranges stored in the requested window, and the HashSet keeps each spanning
        /// range once. The window must lie inside ColumnCount by RowCount; before Init the result
        /// is empty.
        /// </summary>
        public IEnumerable<CellRange> EnumerateCellRanges(int column, int row, int columnSpan, int rowSpan)
        {
            if (_memberCellRanges == null)
                return Enumerable.Empty<CellRange>();

            var cellRanges = new HashSet<HeaderCellRange>();

            for (int x = column; x < column + columnSpan; x++)
                for (int y = row; y < row + rowSpan; y++)
                {
                    cellRanges.Add(_memberCellRanges[x, y]);
                }

            return cellRanges;
        }

        public int RowCount { get; private set; }

        #endregion
    }
}
