using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation
{
    /// <summary>
    /// A colour of a calculated member, as the channels A, R, G and B from 0 to 255.
    /// </summary>
    public class CustomColor
    {
        public CustomColor()
        {
        }

        public CustomColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        [JsonProperty("A")]
        public byte A { get; set; }

        [JsonProperty("R")]
        public byte R { get; set; }

        [JsonProperty("G")]
        public byte G { get; set; }

        [JsonProperty("B")]
        public byte B { get; set; }
    }
}
