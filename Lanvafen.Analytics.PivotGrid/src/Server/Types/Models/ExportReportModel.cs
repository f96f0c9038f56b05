/*
 * Request body naming a report by id, with a connection string and an isPublic flag that defaults
 * to false when omitted.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ExportReportModel
    {
        [JsonProperty("reportId")]
        public string ReportId { get; set; }

        [JsonProperty("connectionString")]
        public string ConnectionString { get; set; }

        [JsonProperty("isPublic")]
        public bool IsPublic { get; set; }
    }
}
