namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// How the sparklines of cells are drawn.
    /// </summary>
    public class SparkLineCellStyleOptions
    {
        /// <summary>
        /// Whether the sparkline shows a marker at each value.
        /// </summary>
        public bool ShowMarkers { get; set; }
    }
}
