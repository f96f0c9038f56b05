/*
 * Request body for an OLAP data query: a connection and query, plus measure order, separate
 * sorting for rows and columns, visual calculations, and a what-if flag with a context id.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class OlapDataRequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("query")]
        public string Query { get; set; }

        [JsonProperty("orderMeasures")]
        public List<string> OrderMeasures { get; set; }

        /// <summary>
        /// Defaults to false when the JSON omits it, since a bool property starts at its type
        /// default.
        /// </summary>
        [JsonProperty("isEnabledWhatIfAnalysis")]
        public bool IsEnabledWhatIfAnalysis { get; set; }

        [JsonProperty("contextId")]
        public string ContextId { get; set; }

        [JsonProperty("sortingRowsOptions")]
        public SortingDescription SortingRowsOptions { get; set; }

        /// <summary>
        /// Row and column sorting are independent, and either one is null if omitted.
        /// </summary>
        [JsonProperty("sortingColumnsOptions")]
        public SortingDescription SortingColumnsOptions { get; set; }

        [JsonProperty("visualCalculations")]
        public AdditionalVisualCalculations VisualCalculations { get; set; }
    }
}
