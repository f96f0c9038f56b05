using System;
using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The pivot table of a cell set: the header matrices of columns and rows, the data cells, the
    /// row members' properties and the whole grid as one table (PivotTable), its first
    /// FixedRowSize rows and FixedColumnSize columns holding the headers.
    /// </summary>
    [Serializable]
    public class PivotGridModel : IDisposable
    {
        public DataCellMember[,] cellsData;

        public RowColMember[,] rowsMembers;

        public RowColMember[,] columnsMembers;

        public List<PropertyMember> rowsProperties = new List<PropertyMember>();

        public int colRowsCount;

        public int colColumnsCount;

        public int rowRowsCount;

        public int rowColumnsCount;

        public int FixedRowSize { get; set; }

        public int FixedColumnSize { get; set; }

        public object[,] PivotTable { get; set; }

        public void Dispose()
        {
            cellsData = null;
            rowsMembers = null;
            columnsMembers = null;
            rowsProperties.Clear();
            PivotTable = null;
        }
    }
}
