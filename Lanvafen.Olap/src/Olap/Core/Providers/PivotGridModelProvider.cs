using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Providers
{
	//
    // Summary:
    //     Предоставляет объектную модель сводной таблицы.
    public class PivotGridModelProvider : IDisposable
    {
        // Summary:
        //    Список подписей для строк, включая подпись свойств.
        public string[] ListCaptions { get; private set; }

        /// <summary>
        /// Список условий применения стилей к ячейкам данных по условиям.
        /// </summary>
        List<CellConditionsDescriptorBase> _conditionsDescriptors;

        /// <summary>
        /// Current write position in the model's cellsData: WriteDataRow moves the column forward
        /// and resets it to 0 at the end of each row, and its callers move the row forward.
        /// </summary>
        int _cellDataRowIndex = 0;
        int _cellDataColIndex = 0;
        /// <summary>
        /// Row header layout built by InitPropertyColumns: one empty string marker per hierarchy,
        /// each followed by that hierarchy's property names.
        /// </summary>
        private List<string> _lstProperties;
        /// <summary>
        /// Total number of property names in the layout; it widens RowsWithPropertiesMembers beyond
        /// the hierarchy count.
        /// </summary>
        private int _propertiesAmount;
        // Summary:
        //     Обработка иерархий измерения для строк
        public RowColMember[,] RowsWithPropertiesMembers;
        private CellSetDataProvider _cellSetDataProvider;
        /// <summary>
        /// Layout of the column axis; it also supplies the drill depths that GetDrill returns.
        /// </summary>
        private MembersAreaInfo _columnsArea;
        /// <summary>
        /// Column members of the last header row, filled by WriteColumns; each one yields one data
        /// cell in every data row.
        /// </summary>
        public List<PivotMemberItem> _columnsMemberItems;
        /// <summary>
        /// Latest row member written by the row header passes; WriteDataRow uses its axis index
        /// when no row index is passed in.
        /// </summary>
        private PivotMemberItem _rowMemberItem;
        /// <summary>
        /// These four hold the column area's header rows and data columns, and the row area's data
        /// rows and header columns. They are set in the constructor and in WriteRows.
        /// </summary>
        private int colRowsCount;
        private int rowColumnsCount;
        private int colColumnsCount;
        private int rowRowsCount;

        /// <summary>
        /// Recursively walks the row member tree, including drill-down children. For each member on
        /// the given header row it writes the hierarchy unique name, with square brackets removed,
        /// into ListCaptions at the member's property-shifted column, followed by that hierarchy's
        /// property names. For example "[Product].[Category]" becomes "Product.Category".
        /// ListCaptions must already be sized to the width of RowsWithPropertiesMembers.
        /// </summary>
        private void WriteRowMembersHeaders(IEnumerable<PivotMemberItem> members, int row)
        {
            foreach (PivotMemberItem memberItem in members)
            {
                if (row == memberItem.RowIndex)
                {
                    string caption = string.Empty;
                    string str2 = caption + memberItem.Member.HierarchyUniqueName;
                    str2 = str2.Replace("[", "");
                    str2 = str2.Replace("]", "");
                    int index = this.GetColumnIndex(memberItem);
                    this.ListCaptions[index] = str2;
                    // Copies property names from the layout until the next empty marker, which
                    // starts the next hierarchy, or until the list ends.
                    for (int i = index + 1; i < this._lstProperties.Count; i++)
                    {
                        if (string.IsNullOrEmpty(this._lstProperties[i]))
                        {
                            break;
                        }
                        this.ListCaptions[i] = this._lstProperties[i];
                    }
                }
                // Recurses into every member, whether or not it matched, because members on the
                // requested row can sit anywhere in the tree.
                this.WriteRowMembersHeaders(memberItem.Children, row);
                this.WriteRowMembersHeaders(memberItem.DrillDownChildren, row);
            }
        }



        // <summary>
        // Writes property columns.
        // </summary>
        private void InitPropertyColumns()
        {
            // For example, hierarchy A with properties p1 and p2 and hierarchy B with none give
            // the layout ["", "p1", "p2", ""] and a _propertiesAmount of 2.
            this._lstProperties = new List<string>();
            // With no axes the layout stays empty, so GetColumnIndex returns 0 for every member.
            if (_cellSetDataProvider.CellSet_Description.Axes.Count == 0)
            {
                return;
            }
            List<string> list = new List<string>();
            int num = 0;
            // Reads axis 1 only when there are exactly two axes; with one axis, or with more than
            // two, axis 0 is used.
            if (_cellSetDataProvider.CellSet_Description.Axes.Count == 2)
            {
                num = 1;
            }
            // Without member data, one empty marker is added for each member of the first
            // position. That gives one plain column per hierarchy and no property columns.
            if (_cellSetDataProvider.CellSet_Description.Axes[num].Members == null)
            {
                for (int j = 0; j < _cellSetDataProvider.CellSet_Description.Axes[num].Positions[0].Members.Count; j++)
                {
                    this._lstProperties.Add("");
                }
                return;
            }
            Dictionary<int, MemberData> members = _cellSetDataProvider.CellSet_Description.Axes[num].Members;
            foreach (KeyValuePair<int, MemberData> kvp in members)
            {
                MemberData memberData = kvp.Value;
                // A null member stops the layout here, so only the hierarchies already seen get
                // markers.
                if (memberData == null)
                {
                    return;
                }
                // Only the first member of each hierarchy adds a marker and property names; later
                // members of the same hierarchy are skipped.
                if (list.Contains(kvp.Value.HierarchyUniqueName))
                {
                    continue;
                }
                list.Add(kvp.Value.HierarchyUniqueName);
                this._lstProperties.Add("");
                foreach (PropertyData current in memberData.GetUserProperties())
                {
                    string name = current.Name;
                    this._lstProperties.Add(name);
                    this._propertiesAmount++;
                }
            }
        }

        // <summary>
        // Gets the index of the column.
        // </summary>
        // <param name="memberItem">The member item.</param>
        // <returns></returns>
        private int GetColumnIndex(PivotMemberItem memberItem)
        {
            // Maps a member's ColumnIndex, counted in hierarchies, to its position in the property
            // layout by counting empty markers. With the layout ["", "p1", "p2", ""], ColumnIndex
            // 0 gives 0 and ColumnIndex 1 gives 3. If the layout has too few markers, the result
            // is the layout's length.
            int num = 0;
            int num2 = 0;
            foreach (string current in this._lstProperties)
            {
                if (current == "")
                {
                    if (num == memberItem.ColumnIndex)
                    {
                        break;
                    }
                    num++;
                }
                num2++;
            }
            return num2;
        }

        // <summary>
        // Gets the property value.
        // </summary>
        // <param name="uniqueName">Name of the unique.</param>
        // <returns></returns>
        private List<string> GetPropertyValue(string uniqueName)
        {
            // Collects, as strings and in property order, the user property values of every axis 1
            // member whose unique name equals the given one; a null value becomes an empty string.
            // Returns null when axis 1 has no member data, and an empty list when nothing matches.
            List<string> list = new List<string>();
            Dictionary<int, MemberData> members = _cellSetDataProvider.CellSet_Description.Axes[1].Members;
            if (members == null)
            {
                return null;
            }
            foreach (KeyValuePair<int, MemberData> current in members)
            {
                if (current.Value.UniqueName.CompareTo(uniqueName) != 0)
                {
                    continue;
                }
                foreach (PropertyData current2 in current.Value.GetUserProperties())
                {
                    string text = string.Empty;
                    if (current2.Value != null)
                    {
                        text = current2.Value.ToString();
                        list.Add(text);
                    }
                    else
                    {
                        list.Add(text);
                    }
                }
            }
            return list;
        }

        // <summary>
        // Writes the property cells.
        // </summary>
        // <param name="memberItem">The member item.</param>
        // <param name="currIndex">Index of the curr.</param>
        private void WritePropertyCells(PivotMemberItem memberItem, int currIndex)
        {
            // Fills the property cells to the right of a row member's header cell, one for each
            // property name after its marker in the layout.
            if (this._propertiesAmount == 0)
            {
                return;
            }
            // Property cells are skipped entirely when data rows times property count exceeds
            // 50000, for example 10001 rows with 5 properties. The property columns then remain in
            // the matrix but hold nulls.
            if ((rowRowsCount) * this._propertiesAmount > 50000)
            {
                return;
            }
            List<string> propertyValue = this.GetPropertyValue(memberItem.Member.UniqueName);
            // num walks the layout starting from the column after the member. num2 counts the
            // properties written and selects both the value and the target column offset.
            int num = currIndex + 1;
            int num2 = 0;
            while (num < this._lstProperties.Count && this._lstProperties[num] != "")
            {
                string caption = "";
                int rowSpan = memberItem.ChildrenSize;

                // A missing value leaves the caption empty; this happens when no member matched or
                // when fewer values than names were found.
                if (propertyValue != null && num2 < propertyValue.Count && propertyValue[num2] != null)
                {
                    caption = propertyValue[num2];
                }
                this.RowsWithPropertiesMembers[memberItem.RowIndex, currIndex + num2 + 1] = new RowColMember
                {
                    Caption = caption,
                    RowSpan = memberItem.RowSpan,
                    DrilledDown = false,
                    IsProperty = true
                };
                // Rows covered by the member's RowSpan get filler cells with no caption, whose
                // RowSpan holds their offset from the top cell: 1, 2 and so on.
                for (int i = 1; i < memberItem.RowSpan; i++)
                {
                    this.RowsWithPropertiesMembers[memberItem.RowIndex + i, currIndex + num2 + 1] = new RowColMember
                    {
                        RowSpan = i,
                        DrilledDown = false,
                        IsProperty = true
                    };
                }
                num2++;
                num++;
            }
        }

        // <summary>
        // Вспомогательный объект модели сводной таблицы, формирующий полную матрицу
        // </summary>
        private PivotGridModel universalPivotGrid = new PivotGridModel();


        /// <summary>
        /// Builds nothing: no cell set is read, and the model remains the empty instance from its
        /// field initializer.
        /// </summary>
        public PivotGridModelProvider( )
        {
        }

        //
        // Summary:
        //     Инициализирует новый экземпляр класса PivotGridModelProvider.
        //
        // Parameters:
        //   provider:
        //     Содержит базовые данные для построения модели сводной таблицы.
        //
        //   IsWriteProperties:
        //     Булево значение, зачитываются ли свойства
        //
        //   conditionsDescriptors:
        //     Коллекция описателей условий, заданных для значений
        public PivotGridModelProvider(CellSetDataProvider provider, bool IsWriteProperties, List<CellConditionsDescriptorBase> conditionsDescriptors = null)
        {

            _cellSetDataProvider = provider;
            // A null conditions list becomes an empty one. A list that is passed in is kept as the
            // same instance, so Dispose clears the caller's list.
            _conditionsDescriptors = conditionsDescriptors ?? new List<CellConditionsDescriptorBase>();

            // colRowsCount counts the members in the first position of axis 0 and gives the header
            // row count of columnsMembers. It stays 0 when that axis or its positions are missing.
            colRowsCount = 0;
            if (_cellSetDataProvider.CellSet_Description.Axes.Count > 0 &&
                _cellSetDataProvider.CellSet_Description.Axes[0].Positions.Count > 0)
            {
                colRowsCount = _cellSetDataProvider.CellSet_Description.Axes[0].Positions[0].Members.Count;
            }
            // rowColumnsCount likewise counts the hierarchies in the first position of axis 1, and
            // it becomes the width of rowsMembers.
            rowColumnsCount = 0;
            if (_cellSetDataProvider.CellSet_Description.Axes.Count > 1 &&
                _cellSetDataProvider.CellSet_Description.Axes[1].Positions.Count > 0)
	        {
                rowColumnsCount = _cellSetDataProvider.CellSet_Description.Axes[1].Positions[0].Members.Count;
	        }

            // The columns area lays out the column members; its ColumnsCount becomes the number of
            // data columns.
            _columnsArea = new MembersAreaInfo(AreaType.ColumnsArea);
            _columnsArea.Initialize(_cellSetDataProvider.Columns);


            colColumnsCount = _columnsArea.ColumnsCount;
            universalPivotGrid.columnsMembers = new RowColMember[colRowsCount, colColumnsCount];

            // The order matters. The property layout must exist before rows are written, because
            // it widens RowsWithPropertiesMembers and shifts the row header columns. WriteColumns
            // must run before WriteRows, because data cells are produced from the column member
            // items it collects.
            InitPropertyColumns();
            WriteColumns();

            WriteRows();
            if (IsWriteProperties)
            {
                WriteProperties();
            }

            // ListCaptions can be sized only now, because WriteRows creates
            // RowsWithPropertiesMembers. Its captions come from header row 0 of a freshly built
            // rows area.
            ListCaptions = new string[RowsWithPropertiesMembers.GetLength(1)];

            MembersAreaInfo mai = new MembersAreaInfo(AreaType.RowsArea);
            mai.Initialize(_cellSetDataProvider.Rows);
            WriteRowMembersHeaders(mai.Members, 0);

            // Runs last because it combines the column headers, the property-widened row headers
            // and the data cells already written.
            CreateFullTable();
        }

        /// <summary>
        /// One-based index of the top-level row member being processed; AddProperties stamps it on
        /// every property in that member's subtree.
        /// </summary>
        private int ind = 1;
        // <summary>
        // Writes the properties.
        // </summary>
        private void WriteProperties()
        {
            // Rebuilds rowsProperties from scratch. Properties of the first top-level row member
            // get Index 1, those of the second get 2, and so on.
            ind = 1;
            universalPivotGrid.rowsProperties.Clear();
            var rows_mai = _cellSetDataProvider.Rows;
            foreach (MemberInfo memberItem in rows_mai)
            {
                AddProperties(memberItem);
                ind++;
            }
        }

        // <summary>
        // Adds the properties.
        // </summary>
        // <param name="memberItem">The member item.</param>
        private void AddProperties(MemberInfo memberItem)
        {
            // Adds one PropertyMember per entry in the member's properties dictionary, tagged with
            // the member's LevelDepth and the current top-level index. It then recurses
            // depth-first into Children, so descendants share their root's index.
            PropertyMember property;
            foreach (var pair in memberItem.PropertiesDictionary)
            {
                property = new PropertyMember();
                property.Key = pair.Key;
                property.Value = pair.Value;
                property.Index = ind;
                property.LevelDepth = memberItem.LevelDepth;
                universalPivotGrid.rowsProperties.Add(property);
            }

            if (memberItem.Children.Count > 0)
            {
                foreach (MemberInfo mi in memberItem.Children)
                {
                    AddProperties(mi);
                }
            }
        }

        // <summary>
        // Inits the row col member.
        // </summary>
        // <param name="caption">The caption.</param>
        // <param name="memberItem">The member item.</param>
        // <returns></returns>
        private RowColMember InitRowColMember(string caption, PivotMemberItem memberItem)
        {
            // Copies the member's identifying and layout data into a new header cell; callers then
            // set IsEllipseIcon and IsProperty on the returned object.
            RowColMember result = new RowColMember()
            {
                Caption = caption,
                LevelDepth = memberItem.Member.LevelDepth,
                HierarchyUniqueName = memberItem.Member.HierarchyUniqueName,
                LevelName = memberItem.Member.LevelName,
                Name = memberItem.Member.Name,
                UniqueName = memberItem.Member.UniqueName,
                DrilledDown = memberItem.Member.DrilledDown,
                IsDublicate = memberItem.Member.IsDublicate,
                MemberIndexInAxis = memberItem.Member.MemberIndexInAxis,
                MemberOrder = memberItem.Member.MemberOrder,
                ColumnSpan = memberItem.ColumnSpan,
                RowSpan = memberItem.RowSpan,
                PivotDrillDepth = memberItem.PivotDrillDepth,
                Member = memberItem.Member,
                ChildrenSize = memberItem.ChildrenSize
            };
            return result;
        }

        /// <summary>
        /// Fills the column header matrix one header row at a time. _columnsMemberItems is cleared
        /// before each row, so after the loop it holds only the members of the last header row, in
        /// tree order. With no header rows the list stays empty.
        /// </summary>
        private void WriteColumns()
        {
            _columnsMemberItems = new List<PivotMemberItem>();
            for (int i = 0, amount = _columnsArea.RowsCount; i < amount; i++)
            {
                int drillDepth = 0;
                _columnsArea.DrillDepth.TryGetValue(i, out drillDepth);
                _columnsMemberItems.Clear();
                MembersAreaInfo rows_mai = new MembersAreaInfo(AreaType.RowsArea);
                rows_mai.Initialize(_cellSetDataProvider.Rows);
                WriteColumnsAreaRow(_columnsArea.Members, i);
            }
        }

        /// <summary>
        /// Recursively walks members, their children and their drill-down children. Each member
        /// whose RowIndex matches is placed into columnsMembers at [RowIndex, ColumnIndex] and
        /// added to _columnsMemberItems in visiting order.
        /// </summary>
        private void WriteColumnsAreaRow(IEnumerable<PivotMemberItem> members, int rowIndex)
        {
            string caption;
            RowColMember rcma;

            foreach (PivotMemberItem memberItem in members)
            {
                if (memberItem.RowIndex == rowIndex)
                {
                    caption = string.Empty;
                    string str2 = caption + memberItem.Member.Caption;
                    rcma = InitRowColMember(str2, memberItem);
                    universalPivotGrid.columnsMembers[memberItem.RowIndex, memberItem.ColumnIndex] = rcma;
                    universalPivotGrid.columnsMembers[memberItem.RowIndex, memberItem.ColumnIndex].IsEllipseIcon = IsEllipseIcon(memberItem.Member);

                    _columnsMemberItems.Add(memberItem);
                }
                WriteColumnsAreaRow(memberItem.Children, rowIndex);
                WriteColumnsAreaRow(memberItem.DrillDownChildren, rowIndex);
            }
        }

        // <summary>
        // Writes the rows.
        // </summary>
        private void WriteRows()
        {
            // Allocates the row header matrices and the data cell matrix from the row and column
            // counts, copies the four counts into the model, and then follows one of four paths
            // depending on whether there are data rows and data columns.
            MembersAreaInfo rows_mai = new MembersAreaInfo(AreaType.RowsArea);
            rows_mai.Initialize(_cellSetDataProvider.Rows);

            rowRowsCount = rows_mai.RowsCount;

            universalPivotGrid.colColumnsCount = colColumnsCount;
            universalPivotGrid.rowRowsCount = rowRowsCount;
            universalPivotGrid.colRowsCount = colRowsCount;
            universalPivotGrid.rowColumnsCount = rowColumnsCount;

            universalPivotGrid.rowsMembers = new RowColMember[rowRowsCount, rowColumnsCount];
            // The data cell write position starts at the top-left cell; WriteDataRow moves across
            // a row and its callers move down.
            this._cellDataRowIndex = 0;
            this._cellDataColIndex = 0;

            if ((rowRowsCount) != 0)
            {
                // The property-widened header matrix is wider than rowsMembers by the number of
                // property columns; for example, 2 hierarchies with 3 properties give 5 columns.
                RowsWithPropertiesMembers = new RowColMember[rowRowsCount, rowColumnsCount + this._propertiesAmount];
                universalPivotGrid.cellsData = new DataCellMember[rowRowsCount, colColumnsCount];
                if (colColumnsCount != 0)
                {
                    WriteRowsArea(rows_mai.Members);
                    WriteDataCells();
                }
                else
                {
                    // Without data columns only the row headers are written, one header row at a
                    // time. The data row index still advances, even though no cells are stored.
                    for (int i = 0; i < rows_mai.RowsCount; i++)
                    {
                        WriteRowMembers(rows_mai.Members, i);
                        this._cellDataRowIndex++;
                    }
                }
            }
            else
            {
                // With no data rows the row header matrix is empty, and a single data row is
                // written into a one-row matrix, which is 1x1 when there are no data columns.
                RowsWithPropertiesMembers = new RowColMember[0, 0];
                if (colColumnsCount != 0)
                {
                    universalPivotGrid.cellsData = new DataCellMember[1, colColumnsCount];
                    WriteDataRow();
                }
                else
                {
                    universalPivotGrid.cellsData = new DataCellMember[1, 1]; 
                    WriteDataRow();
                }
            }
        }

        /// <summary>
        /// Writes every row member in the tree, depth-first, followed by its property cells. Each
        /// member goes into rowsMembers at its own column and into RowsWithPropertiesMembers at its
        /// property-shifted column. The same RowColMember object is stored in both matrices, so
        /// flags set on it show up in both.
        /// </summary>
        private void WriteRowsArea(IEnumerable<PivotMemberItem> members)
        {
            string caption;
            RowColMember rcma;

            foreach (PivotMemberItem memberItem in members)
            {
                caption = string.Empty;
                string str2 = caption + memberItem.Member.Caption;
                rcma = InitRowColMember(str2, memberItem);

                universalPivotGrid.rowsMembers[memberItem.RowIndex, memberItem.ColumnIndex] = rcma;
                universalPivotGrid.rowsMembers[memberItem.RowIndex, memberItem.ColumnIndex].IsEllipseIcon = IsEllipseIcon(memberItem.Member);

                var levelDepth = memberItem.Member.LevelDepth;
                var pivotDrillDepth = memberItem.PivotDrillDepth;

                // For a member spanning rows, the ChildrenSize - 1 positions below it, in its
                // ColumnIndex column, are marked as empty filler cells. A member spanning columns
                // instead marks the positions to its right.
                if (memberItem.RowSpan > 1)
                {
                    for (int i = 1; i < memberItem.ChildrenSize; i++)
                    {
                        RowsWithPropertiesMembers[memberItem.RowIndex + i, memberItem.ColumnIndex] = EmptyRowColMember(levelDepth, pivotDrillDepth);
                    }
                }
                else if (memberItem.ColumnSpan > 1)
                {
                    for (int j = 1; j < memberItem.ChildrenSize; j++)
                    {
                        RowsWithPropertiesMembers[memberItem.RowIndex, memberItem.ColumnIndex + j] = EmptyRowColMember(levelDepth, pivotDrillDepth);
                    }
                }


                // The header cell goes to the member's column in the property layout.
                // _rowMemberItem records it as the latest row member, for WriteDataRow's fallback
                // row index.
                int indexCol = GetColumnIndex(memberItem);
                RowsWithPropertiesMembers[memberItem.RowIndex, indexCol] = rcma;
                RowsWithPropertiesMembers[memberItem.RowIndex, indexCol].IsProperty = false;
                this._rowMemberItem = memberItem;
                WritePropertyCells(memberItem, indexCol);

                WriteRowsArea(memberItem.Children);
                WriteRowsArea(memberItem.DrillDownChildren);


            }
        }

        /// <summary>
        /// Does the same work as WriteRowsArea, but only for members on the given header row;
        /// WriteRows calls it row by row when there are no data columns.
        /// </summary>
        private void WriteRowMembers(IEnumerable<PivotMemberItem> members, int row)
        {
            string caption;
            RowColMember rcma;

            foreach (PivotMemberItem memberItem in members)
            {
                if (row == memberItem.RowIndex)
                {
                    caption = string.Empty;
                    string str2 = caption + memberItem.Member.Caption;
                    rcma = InitRowColMember(str2, memberItem);

                    universalPivotGrid.rowsMembers[memberItem.RowIndex, memberItem.ColumnIndex] = rcma;
                    universalPivotGrid.rowsMembers[memberItem.RowIndex, memberItem.ColumnIndex].IsEllipseIcon = IsEllipseIcon(memberItem.Member);

                    var levelDepth = memberItem.Member.LevelDepth;
                    var pivotDrillDepth = memberItem.PivotDrillDepth;

                    if (memberItem.RowSpan > 1)
                    {
                        for (int i = 1; i < memberItem.ChildrenSize; i++)
                        {
                            RowsWithPropertiesMembers[memberItem.RowIndex + i, memberItem.ColumnIndex] = EmptyRowColMember(levelDepth, pivotDrillDepth); 
                        }
                    }
                    else if (memberItem.ColumnSpan > 1)
                    {
                        for (int j = 1; j < memberItem.ChildrenSize; j++)
                        {
                            RowsWithPropertiesMembers[memberItem.RowIndex, memberItem.ColumnIndex + j] = EmptyRowColMember(levelDepth, pivotDrillDepth); 
                        }
                    }


                    int indexCol = GetColumnIndex(memberItem);
                    RowsWithPropertiesMembers[memberItem.RowIndex, indexCol] = rcma;
                    RowsWithPropertiesMembers[memberItem.RowIndex, indexCol].IsProperty = false;
                    this._rowMemberItem = memberItem;
                    WritePropertyCells(memberItem, indexCol);
                }
                WriteRowMembers(memberItem.Children, row);
                WriteRowMembers(memberItem.DrillDownChildren, row);
            }
        }

        /// <summary>
        /// Creates an empty filler cell that carries the level and drill depths of the member
        /// covering it.
        /// </summary>
        private RowColMember EmptyRowColMember(int levelDepth, int pivotDrillDepth)
        {
            return new RowColMember() {IsEmpty = true, LevelDepth = levelDepth, PivotDrillDepth = pivotDrillDepth };
        }

        /// <summary>
        /// Writes one data row per lowest-level row member, in the order of Rows_LowestMembers.
        /// Each member's MemberIndexInAxis is used as the row coordinate for the cell lookups, so
        /// row i of cellsData holds the i-th lowest member.
        /// </summary>
        private void WriteDataCells()
        {
            for (int i = 0; i < _cellSetDataProvider.Rows_LowestMembers.Count; i++)
            {
                MemberInfo memberInfo = _cellSetDataProvider.Rows_LowestMembers[i];
                WriteCellDataRow(memberInfo.MemberIndexInAxis);
                this._cellDataRowIndex++;
            }
        }

        /// <summary>
        /// Writes the cells of the row at that position of the rows axis.
        /// </summary>
        private void WriteCellDataRow(int rowIndex)
        {
            // Passes the index explicitly, so on this path WriteDataRow never falls back to
            // _rowMemberItem.
            WriteDataRow(rowIndex);
        }

        /// <summary>
        /// Writes one row of data cells at _cellDataRowIndex. A cell's row coordinate is rowIndex
        /// when given, otherwise the axis index of the last written row member, otherwise -1. Its
        /// column coordinate is the column member's MemberIndexInAxis.
        /// </summary>
        private void WriteDataRow(int? rowIndex = null)
        {
            // With no column members, the single cell at (-1, -1) is written with IndexInRowAxis
            // -1 and IndexInColumnAxis 0. A null value writes nothing and leaves the column
            // position unchanged.
            if (_columnsMemberItems.Count == 0)
            {
                CellInfo cellInfo = _cellSetDataProvider.GetCellInfo(-1, -1);
                CellValueData value = cellInfo.CellDescr.Value;
                if (value == null)
                {
                    return;
                }
                string valueStr = string.Empty;
                if (value.Value != null)
                {
                    valueStr = value.Value.ToString();
                    // Commas become dots, so a value whose string form is "1,5" is stored as
                    // "1.5".
                    valueStr = valueStr.Replace(',', '.');
                }
                if (value.IsError)
                {
                    valueStr = CellValueData.ERROR;
                }
                
                var cellDataType = "String";
                if (value.Value != null)
                {
                    cellDataType = ExcelExportUtils.GetTypeForExcel(value.Value);
                    valueStr = value.Value.ToString();
                    valueStr = valueStr.Replace(',', '.');
                }

                var numberFormat = string.Empty;
                // numberFormat is still empty here, so a format is derived from the display value
                // only when the value's Excel type is Number.
                if (numberFormat == "Currency" || cellDataType == "Number")
                {
                    numberFormat = ExcelExportUtils.GetNumberFormat(value.DisplayValue);
                }

                if (value.IsError)
                {
                    valueStr = CellValueData.ERROR;
                }

                DataCellMember dataCellModel = new DataCellMember()
                {
                    Value = valueStr,
                    DisplayValue = value.DisplayValue,
                    CanUpdate = value.CanUpdate,
                    IndexInRowAxis = -1,
                    IndexInColumnAxis = 0,
                    NumberFormat = numberFormat
                };

                foreach (var item in value.Properties)
                {
                    dataCellModel.CellProperties.Add(new PropertyMember { Key = item.Key, Value = item.Value });
                }

                universalPivotGrid.cellsData[_cellDataRowIndex, _cellDataColIndex] = dataCellModel;
                this._cellDataColIndex++;
            }
            // Each column member item of the last header row gives one cell, in the order in which
            // WriteColumns collected them.
            foreach (PivotMemberItem columnMemberItem in _columnsMemberItems)
            {
                int columnMemberIndex = columnMemberItem.Member.MemberIndexInAxis;
                int rowMemberIndex;
                // Uses the given row, else the last written row member, or -1 when no row member
                // was written.
                if (rowIndex.HasValue)
                {
                    rowMemberIndex = rowIndex.Value;
                }
                else if (this._rowMemberItem != null)
                {
                    rowMemberIndex = this._rowMemberItem.Member.MemberIndexInAxis;
                }
                else
                {
                    rowMemberIndex = -1;
                }
                CellInfo cellInfo = _cellSetDataProvider.GetCellInfo(columnMemberIndex, rowMemberIndex);
                CellValueData value = cellInfo.CellDescr.Value;
                string valueStr = string.Empty;
                var cellDataType = "String";
                if (value.Value != null)
                {
                    cellDataType = ExcelExportUtils.GetTypeForExcel(value.Value);
                    valueStr = value.Value.ToString();
                    valueStr = valueStr.Replace(',', '.');
                }

                var numberFormat = string.Empty;
                // The format is still empty at this point, so the condition reduces to the value's
                // Excel type being Number.
                if (numberFormat == "Currency" || (string.IsNullOrEmpty(numberFormat) && cellDataType == "Number"))
                {
                    numberFormat = ExcelExportUtils.GetNumberFormat(value.DisplayValue);
                }

                // An error replaces the value text with CellValueData.ERROR but keeps the display
                // value.
                if (value.IsError)
                {
                    valueStr = CellValueData.ERROR;
                }

                DataCellMember dataCellModel = new DataCellMember()
                {
                    Value = valueStr,
                    DisplayValue  = value.DisplayValue,
                    CanUpdate = value.CanUpdate,
                    IndexInRowAxis = rowMemberIndex,
                    IndexInColumnAxis = columnMemberIndex,                    
                    NumberFormat = numberFormat
                };

                // User conditions may set the cell's appearance before its properties are copied.
                // Only this path applies conditions; the cell at (-1, -1) gets none.
                CalculateCustomCellCondidtions(cellInfo, dataCellModel);

                foreach (var item in value.Properties)
                {
                    dataCellModel.CellProperties.Add(new PropertyMember { Key = item.Key, Value = item.Value });
                }

                universalPivotGrid.cellsData[_cellDataRowIndex, _cellDataColIndex] = dataCellModel;
                this._cellDataColIndex++;
            }
            // Resets to the first column for the next row; the caller moves _cellDataRowIndex
            // forward.
            this._cellDataColIndex = 0;
        }

        // Summary:
        //     Возвращает коллекцию свойств фильтра
        //
        // Returns:
        //     Коллекция свойств фильтра
        public List<Tuple<string, string>> GetFilters()
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            // Every axis after the first two is treated as a filter axis. For each one, the member
            // referenced by the first member of its first position is looked up by Id in the axis'
            // member dictionary. With two or fewer axes the list is empty.
            for (int i = 2; i < _cellSetDataProvider.CellSet_Description.Axes.Count; i++)
            {
                string hierarchyUniqueName = _cellSetDataProvider.CellSet_Description.Axes[i].Members[_cellSetDataProvider.CellSet_Description.Axes[i].Positions[0].Members[0].Id].HierarchyUniqueName;
                string caption = _cellSetDataProvider.CellSet_Description.Axes[i].Members[_cellSetDataProvider.CellSet_Description.Axes[i].Positions[0].Members[0].Id].Caption;
                list.Add(new Tuple<string, string>(hierarchyUniqueName, caption));
            }
            return list;
        }

        // Summary:
        //     Получает степень слияния ячеек в верхней части сводной таблицы
        //
        // Returns:
        //     Степень слияния ячеек
        public int GetFilterMergeLevel()
        {
            int num = 0;
            if (_cellSetDataProvider.CellSet_Description.Axes.Count > 1 && _cellSetDataProvider.CellSet_Description.Axes[1].Positions.Count > 0)
            {
                num = _cellSetDataProvider.CellSet_Description.Axes[1].Positions[0].Members.Count;
            }

            // Adds the number of row hierarchies from axis 1 to the number of entries in Columns
            // and subtracts 2. For example, 3 entries and 2 row hierarchies give 3, and with both
            // counts at zero the result is -2.
            return _cellSetDataProvider.Columns.Count + num - 2;
        }

        // Summary:
        //     Получает метку детализации члена внутри указанной строки
        //
        // Parameters:
        //   rowIndex:
        //     Номер строки
        //
        // Returns:
        //     Метка детализации члена внутри указанной строки
        public int GetDrill(int rowIndex)
        {
            int result = 0;
            // Returns the drill depth stored for that column header row, or 0 when none is stored,
            // because TryGetValue then sets the result to its default.
            _columnsArea.DrillDepth.TryGetValue(rowIndex, out result);
            return result;
        }

        /// <summary>
        /// A header shows the ellipsis icon when its member has no children, is calculated or is
        /// marked as a duplicate.
        /// </summary>
        private bool IsEllipseIcon(MemberInfo info)
        {
            return info.ChildCount <= 0 || info.IsCalculated || info.IsDublicate;
        }

        // Summary:
        //     Копирует часть матрицы разметки колонок сводной таблицы
        //
        // Returns:
        //     Копия матрицы разметки колонок сводной таблицы
        public RowColMember[,] MembersCopyToArray(RowColMember[,] source, int startColumn, int startRow, int endColumn, int endRow)
        {
            // Copies the block from (startRow, startColumn) to (endRow, endColumn) into a new
            // zero-based array; both ends are inclusive and one-based. For example, columns 2..3
            // and rows 1..2 copy source[0..1, 1..2] into a 2x2 result. Reversed bounds throw
            // ArgumentException, and bounds outside the source make the copy return null.
            if (startColumn > endColumn || startRow > endRow)
            {
                throw new ArgumentException("toPos менше чем fromPos");
            }
            RowColMember[,] result;
            try
            {
                RowColMember[,] toArray = new RowColMember[endRow - startRow + 1, endColumn - startColumn + 1];
                for (int i = startColumn; i <= endColumn; i++)
                {
                    for (int j = startRow; j <= endRow; j++)
                    {
                        // Subtracting one converts the one-based bounds into zero-based source
                        // indexes.
                        toArray[j - startRow, i - startColumn] = source[j - 1, i - 1];
                    }
                }
                result = toArray;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        // Summary:
        //     Копирует часть матрицы разметки ячеек данных сводной таблицы
        //
        // Returns:
        //     Копия матрицы разметки ячеек данных сводной таблицы
        public DataCellMember[,] DataCellsCopyToArray(DataCellMember[,] source, int startColumn, int startRow, int endColumn, int endRow)
        {
            // Performs the same inclusive, one-based copy as MembersCopyToArray, but for data
            // cells; bounds outside the source return null.
            if (startColumn > endColumn || startRow > endRow)
            {
                throw new ArgumentException("toPos менше чем fromPos");
            }
            DataCellMember[,] result;
            try
            {
                DataCellMember[,] toArray = new DataCellMember[endRow - startRow + 1, endColumn - startColumn + 1];
                for (int i = startColumn; i <= endColumn; i++)
                {
                    for (int j = startRow; j <= endRow; j++)
                    {
                        toArray[j - startRow, i - startColumn] = source[j - 1, i - 1];
                    }
                }
                result = toArray;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        // Summary:
        //     Получает объектную модель сводной таблицы.
        //
        // Returns:
        //     Объектную модель сводной таблицы
        public PivotGridModel GetFullPivotGrid()
        {
            // Returns the live model, not a copy; disposing this provider disposes that model too.
            return universalPivotGrid;
        }

        /// <summary>
        /// Builds the combined table: header rows on top, row headers on the left, data cells in
        /// the rest, with the top-left block left null.
        /// </summary>
        private void CreateFullTable()
        {
            RowColMember[,] rowsWithPropertiesMembers = this.RowsWithPropertiesMembers;
            int num = universalPivotGrid.columnsMembers.GetLength(1);
            int num2 = rowsWithPropertiesMembers.GetLength(0);
            int num3 = rowsWithPropertiesMembers.GetLength(1);
            int length = universalPivotGrid.columnsMembers.GetLength(0);
            List<RowColMember[]> list = new List<RowColMember[]>();
            // Each column header row is split into sub-rows by PivotDrillDepth, so a member of
            // depth d goes to sub-row d. Scanning left to right, one new sub-row is added whenever
            // a member's depth exceeds the deepest sub-row so far.
            for (int i = 0; i < length; i++)
            {
                List<RowColMember[]> list2 = new List<RowColMember[]>
					{
						new RowColMember[num]
					};
                int num5;
                int num6 = num5 = 0;
                while (num5 < num)
                {
                    RowColMember rowColMember = universalPivotGrid.columnsMembers[i, num5];
                    if (rowColMember != null)
                    {
                        if (rowColMember.PivotDrillDepth > num6)
                        {
                            list2.Add(new RowColMember[num]);
                            num6++;
                        }
                        list2[rowColMember.PivotDrillDepth][num5] = rowColMember;
                    }
                    num5++;
                }
                for (int j = 0; j < list2.Count; j++)
                {
                    int num7 = list2[j].Count<RowColMember>();
                    for (int k = 0; k < num7; k++)
                    {
                        RowColMember rowColMember2 = list2[j][k];
                        // Every real member gets left and top borders. The cells its ColumnSpan
                        // covers to the right become empty filler cells with a top border. The
                        // same column in every deeper sub-row becomes an empty filler cell with a
                        // left border.
                        if (rowColMember2 != null && !rowColMember2.IsEmpty)
                        {
                            rowColMember2.ShowLeftBorder = true;
                            rowColMember2.ShowTopBorder = true;
                            for (int l = 1; l < rowColMember2.ColumnSpan; l++)
                            {
                                list2[j][k + l] = this.EmptyRowColMember(rowColMember2.LevelDepth, rowColMember2.PivotDrillDepth);
                                list2[j][k + l].ShowTopBorder = true;
                            }
                            for (int m = j + 1; m < list2.Count; m++)
                            {
                                list2[m][k] = this.EmptyRowColMember(rowColMember2.LevelDepth, rowColMember2.PivotDrillDepth);
                                list2[m][k].ShowLeftBorder = true;
                            }
                        }
                    }
                    list.Add(list2[j]);
                }
            }
            // count is the total number of header sub-rows and becomes FixedRowSize; the row
            // header width, property columns included, becomes FixedColumnSize.
            int count = list.Count;
            universalPivotGrid.FixedRowSize = count;
            universalPivotGrid.FixedColumnSize = num3;
            int num8;
            // Without row members, one row is still reserved for the single data row. For example,
            // 2 header sub-rows, 5 data rows, 3 row header columns and 4 data columns give a 7x7
            // table.
            if (num2 != 0)
            {
                num8 = num2 + count;
            }
            else
            {
                num8 = 1 + count;
            }
            int num9 = num3 + num;
            // The width is at least 1, so a grid with no columns still holds its lone cell.
            object[,] array = new object[num8, (num9 != 0) ? num9 : 1];
            for (int n = 0; n < count; n++)
            {
                for (int num10 = 0; num10 < num; num10++)
                {
                    // Header cells are shifted right by the row header width.
                    array[n, num10 + num3] = list[n][num10];
                }
            }
            if (num2 != 0)
            {
                for (int num11 = 0; num11 < num2; num11++)
                {
                    for (int num12 = 0; num12 < num3; num12++)
                    {
                        array[num11 + count, num12] = rowsWithPropertiesMembers[num11, num12];
                    }
                    for (int num13 = 0; num13 < num; num13++)
                    {
                        array[num11 + count, num13 + num3] = universalPivotGrid.cellsData[num11, num13];
                    }
                }
            }
            else if (num != 0)
            {
                // With no row members the data row sits just below the headers and starts at
                // column 0, because the row header width is then 0.
                for (int num14 = 0; num14 < num; num14++)
                {
                    array[count, num14] = universalPivotGrid.cellsData[0, num14];
                }
            }
            else
            {
                // With neither rows nor data columns, the lone cell goes to the top-left corner.
                array[0, 0] = universalPivotGrid.cellsData[0, 0];
            }
            universalPivotGrid.PivotTable = array;
        }

        // Summary:
        //     Получает объектную модель сводной таблицы.Предоставляет представление модели
        //     в виде двухмерного массива
        //
        // Returns:
        //     Объектная модель сводной таблицы. Предоставляет представление модели в виде
        //     двухмерного массива
        public object[,] GetFullPivotTable()
        {
            return universalPivotGrid.PivotTable;
        }

        // Summary:
        //     Получает диапазон объектной модели сводной таблицы.
        //
        // Parameters:
        //   startColumn:
        //     Начальная колонка
        //
        //   startRow:
        //     Начальная строка
        //
        //   endColumn:
        //     Конечная колонка
        //
        //   endRow:
        //     Конечная строка
        //
        // Returns:
        //     Диапазон объектной модели сводной таблицы
        public PivotGridModel GetRangedPivotGrid(int startColumn, int startRow, int endColumn, int endRow)
        {
            // Bounds are one-based and inclusive. Column headers keep every header row for the
            // chosen columns, row headers keep every header column for the chosen rows, and the
            // data block covers both ranges. With no column header rows, the row bound 1 exceeds 0
            // and MembersCopyToArray throws ArgumentException.
            return new PivotGridModel()
            {
                columnsMembers = MembersCopyToArray(universalPivotGrid.columnsMembers, startColumn, 1, endColumn, colRowsCount),
                rowsMembers = MembersCopyToArray(universalPivotGrid.rowsMembers, 1, startRow, rowColumnsCount, endRow),
                cellsData = DataCellsCopyToArray(universalPivotGrid.cellsData, startColumn, startRow, endColumn, endRow)
            };
        }

        #region region for user conditions


        /// <summary>
        /// Вычисляет условия для  ячеек в соответствии с заданными для каждого члена измерения условиями
        /// при условии, что данные ячейки выводятся в сводной таблице.
        /// </summary>
        /// <param name="cell">Ячейка куба.</param>
        /// <param name="dataCellMember">Ячейка сводной таблицы.</param>
        public void CalculateCustomCellCondidtions(CellInfo cell, DataCellMember dataCellMember)
        {
            // Nothing is styled for a missing or erroneous value, or when no conditions exist.
            // Conditions are checked for the column member's ancestors, then the row member's
            // ancestors, then each slicer member. A later match that yields an appearance replaces
            // an earlier one, so slicer matches win over row matches, and row matches win over
            // column matches.
            if (cell == null || cell.CellDescr.Value == null || cell.CellDescr.Value.IsError)
            {
                return;
            }

            if (_conditionsDescriptors == null || _conditionsDescriptors.Count() == 0)
            {
                return;
            }

            CalculateConditionsColumnsRows(cell.ColumnMember.GetAncestors(), cell, dataCellMember);
            CalculateConditionsColumnsRows(cell.RowMember.GetAncestors(), cell, dataCellMember);

            try
            {
                var cubeSlicerAxis = cell.CellDescr.Owner.FilterAxis;
                if (cubeSlicerAxis != null)
                {
                    for (int i = 1; i <= cubeSlicerAxis.Members.Count; i++)
                    {
                        MemberData member = cubeSlicerAxis.Members[i - 1];
                        CalculateConditionsFromUniqueName(member.UniqueName, cell, dataCellMember);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Вычисляет условия для  ячеек в соответствии с заданными для каждого члена измерения условиями
        /// </summary>
        /// <param name="rows_columns">Члены измерения колонок или строк.</param>
        /// <param name="cell">Ячейка куба.</param>
        /// <param name="dataCellMember">Ячейка сводной таблицы.</param>
        void CalculateConditionsColumnsRows(IEnumerable<MemberInfo> rows_columns, CellInfo cell, DataCellMember dataCellMember)
        {
            // Tests the conditions for each member of the sequence in turn, so later members can
            // override earlier ones.
            foreach (MemberInfo mi in rows_columns)
            {
                CalculateConditionsFromUniqueName(mi.UniqueName, cell, dataCellMember);
            }
        }

        /// <summary>
        /// Вычисляет для ячейки стиль
        /// таблицы
        /// </summary>
        /// <param name="uniqueName">Уникальное имя члена измерения.</param>
        /// <param name="cell">Ячейка куба.</param>
        /// <param name="dataCellMember">Ячейка сводной таблицы.</param>
        void CalculateConditionsFromUniqueName(string uniqueName, CellInfo cell, DataCellMember dataCellMember)
        {
            // Only the first descriptor whose MemberUniqueName equals the unique name is used.
            // Without a match, usedConditions stays null and the cell is left unchanged.
            var descr = _conditionsDescriptors.FirstOrDefault(d => d.MemberUniqueName == uniqueName);

            IEnumerable<CellConditionBase> usedConditions = null;

            if (descr != null && cell.CellDescr != null && cell.CellDescr.Value != null)
            {
                try
                {
                    // NaN survives only for a null value. double.TryParse sets the result to 0
                    // when parsing fails, so text that is not a number is tested as 0.
                    double value = double.NaN; 
                    if (cell.CellDescr.Value.Value != null)
                    {
                        double.TryParse(cell.CellDescr.Value.Value.ToString(), out value); 
                    }

                     usedConditions = CellConditionsDescriptorBase.TestToConditions(value, cell.CellDescr.FormatString, descr);
                }
                catch (InvalidCastException)
                {
                    //юзер задал условие с числом равным или больше 
                    //double.MaxValue или меньше double.MinValue
                }
            }

            //применим условия для ячейки
            ApplyConditionsForCell(usedConditions, dataCellMember);
        }

        /// <summary>
        /// Применяет заданные условия для указанной ячейки сводной таблицы.
        /// </summary>
        /// <param name="usedConditions">Условия для представления.</param>
        /// <param name="dataCellMember">Ячейки сводной таблицы.</param>
        void ApplyConditionsForCell(IEnumerable<CellConditionBase> usedConditions, DataCellMember dataCellMember)
        {
            // When several conditions carry an appearance, the last one wins; each creates a new
            // CellDataAppearance from its colors.
            if (usedConditions == null || dataCellMember == null)
            {
                return;
            }

            foreach (var cBase in usedConditions)
            {
                if (cBase.Appearance != null)
                {
                    dataCellMember.CellAppearance = new CellDataAppearance()
                    {
                        BackColor = cBase.Appearance.BackColor,
                        BorderColor = cBase.Appearance.BorderColor,
                        ForeColor = cBase.Appearance.ForeColor
                    };
                }
            }
        }

        #endregion

        /// <summary>
        /// Empties the property layout, the conditions list given to the constructor, the
        /// property-widened header matrix and the captions, and sets the last two to null. It then
        /// disposes the model that GetFullPivotGrid returns.
        /// </summary>
        public void Dispose()
        {
            if (_lstProperties != null)
            {
                _lstProperties.Clear();
            }
            if (_conditionsDescriptors != null)
            {
                _conditionsDescriptors.Clear();
            }
            if (RowsWithPropertiesMembers != null)
            {
                Array.Clear(RowsWithPropertiesMembers, 0, RowsWithPropertiesMembers.Length);
                RowsWithPropertiesMembers = null;
            }
            if (ListCaptions != null)
            {
                Array.Clear(ListCaptions, 0, ListCaptions.Length);
                ListCaptions = null;
            }
            universalPivotGrid.Dispose();
        }
    }
}
