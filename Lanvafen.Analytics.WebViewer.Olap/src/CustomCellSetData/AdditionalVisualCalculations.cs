using System.Collections.Generic;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// The types of the visual calculations that the client shows beside the cells. The server
    /// adds the totals of the rows (RowTotal) and of the columns (ColumnTotal); Default
    /// calculations stay with the client.
    /// </summary>
    public class AdditionalVisualCalculations : List<AdditionalVisualCalculationsType>
    {
    }
}
