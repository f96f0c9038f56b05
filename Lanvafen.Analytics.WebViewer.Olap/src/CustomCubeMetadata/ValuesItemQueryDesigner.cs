using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// The "Values" placeholder of a layout area: where the measures of the data area go.
    /// </summary>
    public class ValuesItemQueryDesigner : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            get { return "values"; }
        }
    }
}
