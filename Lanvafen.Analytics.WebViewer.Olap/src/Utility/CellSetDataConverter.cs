using System.Linq;
using Microsoft.AnalysisServices.AdomdClient;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using Axis = Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData.Axis;
using Hierarchy = Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Hierarchy;

namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    /// <summary>
    /// Turns an ADOMD cell set into the grid's CellSetData: axis 0 gives the columns, axis 1 the
    /// rows, and the cells go row by row.
    /// </summary>
    public class CellSetDataConverter
    {
        public static CellSetData ToCustom(CellSet cellSet)
        {
            var columnCount = cellSet.Axes.Count > 0 ? cellSet.Axes[0].Positions.Count : 1;
            var rowCount = cellSet.Axes.Count > 1 ? cellSet.Axes[1].Positions.Count : 1;

            return new CellSetData
            {
                Columns = cellSet.Axes.Count > 0 ? ToCustom(cellSet.Axes[0]) : null,
                Rows = cellSet.Axes.Count > 1 ? ToCustom(cellSet.Axes[1]) : null,
                Cells = new Cells
                {
                    // Axis 0 varies fastest in the cell ordinals.
                    MatrixCells = Enumerable.Range(0, rowCount)
                        .Select(i => Enumerable.Range(0, columnCount).Select(j => cellSet.Cells[i * columnCount + j]).ToList())
                        .ToList()
                }
            };
        }

        /// <summary>
        /// An axis without positions keeps AnalysisPositions null, so the sorter leaves it alone.
        /// </summary>
        private static Axis ToCustom(Microsoft.AnalysisServices.AdomdClient.Axis axis)
        {
            return new Axis
            {
                Hierarchies = axis.Set.Hierarchies.Cast<Microsoft.AnalysisServices.AdomdClient.Hierarchy>()
                    .Select(h => new Hierarchy { UniqueName = h.UniqueName, Caption = h.Caption })
                    .ToList(),
                AnalysisPositions = axis.Positions.Count == 0
                    ? null
                    : axis.Positions.Cast<Position>()
                        .Select(p => p.Members.Cast<Member>().Select(m => new WrapperAnalysisMember(m)).ToList())
                        .ToList()
            };
        }
    }
}
