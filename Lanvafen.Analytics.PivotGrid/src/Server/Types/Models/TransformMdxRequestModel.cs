/*
 * Request body carrying an MDX query together with per-axis options: custom properties, sorting,
 * hiding of empty rows and columns, axis rotation, actions, and the hierarchies listed for each
 * pane.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;
using System.Collections.Generic;


namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class TransformMdxRequestModel
    {
        [JsonProperty("query")]
        public string Query { get; set;}

        /// <summary>
        /// Maps each key to a list of strings, read from a JSON object whose values are string
        /// arrays.
        /// </summary>
        [JsonProperty("customPropertiesRows")]
        public Dictionary<string, List<string>> CustomPropertiesRows { get; set; }

        [JsonProperty("customPropertiesColumns")]
        public Dictionary<string, List<string>> CustomPropertiesColumns { get; set; }

        [JsonProperty("sortingRowsOptions")]
        public SortingDescription SortingRowsOptions { get; set; }

        [JsonProperty("sortingColumnsOptions")]
        public SortingDescription SortingColumnsOptions { get; set; }

        /// <summary>
        /// The two hide flags and rotateAxes default to false when the JSON omits them.
        /// </summary>
        [JsonProperty("hideEmptyColumns")]
        public bool HideEmptyColumns { get; set; }

        [JsonProperty("hideEmptyRows")]
        public bool HideEmptyRows { get; set; }

        [JsonProperty("rotateAxes")]
        public bool RotateAxes { get; set; }

        [JsonProperty("actions")]
        public List<ActionHeaderDescription> Actions { get; set; }

        /// <summary>
        /// Plain string lists kept separately for the columns pane and the rows pane.
        /// </summary>
        [JsonProperty("columnsPaneHierarchies")]
        public List<string> ColumnsPaneHierarchies { get; set; }

        [JsonProperty("rowsPaneHierarchies")]
        public List<string> RowsPaneHierarchies { get; set; }
    }
}
