using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A cell set's cells, by ordinal or by position on its first two axes.
    /// </summary>
    public interface ICellSet
    {
        IEnumerable<ICellData> Cells { get; }

        ICellData GetCellDescription(int axis0);

        ICellData GetCellDescription(int axis0, int axis1);
    }
}
