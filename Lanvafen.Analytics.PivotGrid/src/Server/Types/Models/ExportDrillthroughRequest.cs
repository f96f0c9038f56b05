/*
 * Request body for drill-through export: a cell value, caption tuples, and the table serialized as
 * a JSON string that the controller deserializes separately.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ExportDrillthroughRequest
    {
        [JsonProperty("cellValue")]
        public string CellValue { get; set; }

        [JsonProperty("tuples")]
        public List<TupleDescription> Tuples { get; set; }

        [JsonProperty("dataString")]
        public string DataString { get; set; }
    }
}
