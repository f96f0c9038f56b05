using System.Collections.Generic;
using Microsoft.AnalysisServices.AdomdClient;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// The cells of the grid, row by row. MatrixCells holds the server's cells;
    /// CellSetData.RefreshDataTransferObjects turns them into the other matrices, which go to the
    /// client (an empty string where a cell has no colour or format).
    /// </summary>
    public class Cells
    {
        [JsonIgnore]
        public List<List<Cell>> MatrixCells { get; set; }

        [JsonProperty("values")]
        public List<List<object>> Values { get; set; }

        [JsonProperty("displayValues")]
        public List<List<string>> DisplayValues { get; set; }

        [JsonProperty("backColors")]
        public List<List<string>> BackColors { get; set; }

        [JsonProperty("foreColors")]
        public List<List<string>> ForeColors { get; set; }

        [JsonProperty("formatStrings")]
        public List<List<string>> FormatStrings { get; set; }

        /// <summary>
        /// Whether each cell may be written back; null unless what-if analysis is on.
        /// </summary>
        [JsonProperty("canUpdate")]
        public List<List<bool>> CanUpdate { get; set; }
    }
}
