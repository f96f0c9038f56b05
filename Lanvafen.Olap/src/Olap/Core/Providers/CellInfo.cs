using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// A cell of a cell set with the lowest header members of its column and row (an empty member
    /// for an axis that the cell set lacks).
    /// </summary>
    public class CellInfo
    {
        public CellData CellDescr { get; set; }

        public MemberInfo ColumnMember { get; set; }

        public MemberInfo RowMember { get; set; }
    }
}
