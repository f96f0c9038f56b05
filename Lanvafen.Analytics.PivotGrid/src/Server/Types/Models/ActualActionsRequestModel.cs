/*
 * Request body naming a connection, cube, set and axis type, together with a list of action header
 * descriptions, each bound from the camel-case JSON key on its attribute.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ActualActionsRequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        [JsonProperty("set")]
        public string Set { get; set; }

        [JsonProperty("axisType")]
        public AxisType AxisType { get; set; }

        /// <summary>
        /// Null when the JSON omits actions; nothing here supplies an empty list.
        /// </summary>
        [JsonProperty("actions")]
        public List<ActionHeaderDescription> Actions { get; set; }
    }
}
