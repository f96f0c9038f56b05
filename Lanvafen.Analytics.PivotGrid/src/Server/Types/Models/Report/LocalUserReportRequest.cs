/*
 * Request body pairing a content string with a FolderStorageDescription bound from the "folder"
 * key.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models.Report
{
    public class LocalUserReportRequest
    {
        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("folder")]
        public FolderStorageDescription Folder { get; set; }
    }
}
