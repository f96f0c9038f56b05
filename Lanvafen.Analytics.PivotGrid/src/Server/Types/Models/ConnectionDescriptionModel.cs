/*
 * JSON models for choosing a connection and a cube.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ConnectionDescriptionModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }
    }


    public class CubeDescriptionModel
    {
        public CubeDescriptionModel(string caption)
        {
            this.Caption = caption;
            // Name is the caption wrapped in brackets; for example, caption Sales gives Name
            // [Sales]. Both values are set only here.
            this.Name = "[" + caption + "]";
        }

        [JsonProperty("caption")]
        public string Caption { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }
    }
}
