// Stand-in for ADOMD.NET's CellCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// There is no Cells[column, row] indexer here, unlike ADOMD.NET.
    /// </summary>
    public sealed class CellCollection : ReadOnlyCollection<Cell>
    {
        internal CellCollection(IList<Cell> cells)
            : base(cells)
        {
        }
    }
}
