/*
 * Request body for the Excel and XML export actions: page caption, cell set data, header and
 * footer text, and active filter descriptions.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ExportDataModel
    {
        [JsonProperty("captionPage")]
        public string CaptionPage { get; set; }

        /// <summary>
        /// Key/value pairs. A null list is accepted and produces an export with no filters.
        /// </summary>
        [JsonProperty("descriptionActiveFilters")]
        public List<KeyValuePair<string, string>> DescriptionActiveFilters { get; set; }

        [JsonProperty("cellSetData")]
        public CellSetData CellSetData { get; set; }

        [JsonProperty("headerText")]
        public string HeaderText { get; set; }

        [JsonProperty("footerText")]
        public string FooterText { get; set; }
    }
}
