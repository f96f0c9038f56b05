/*
 * Request body carrying a whole StateModel layout and a connection instead of MDX text, plus
 * custom properties per axis, row and column sorting, and actions.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class TransformStateRequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("customPropertiesRows")]
        public Dictionary<string, List<string>> CustomPropertiesRows { get; set; }

        [JsonProperty("customPropertiesColumns")]
        public Dictionary<string, List<string>> CustomPropertiesColumns { get; set; }

        [JsonProperty("sortingRowsOptions")]
        public SortingDescription SortingRowsOptions { get; set; }

        [JsonProperty("sortingColumnsOptions")]
        public SortingDescription SortingColumnsOptions { get; set; }

        [JsonProperty("actions")]
        public List<ActionHeaderDescription> Actions { get; set; }

        /// <summary>
        /// A nested layout whose four area lists go through LayoutMetadataConverter when
        /// deserialized.
        /// </summary>
        [JsonProperty("state")]
        public StateModel State { get; set; }
    }
}
