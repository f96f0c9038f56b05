/*
 * Chart extension options bound from JSON. ChartSettings is the root, and it nests a Legend, a
 * Tooltip, PieOptions and one SeriaOptions per configured series.
 */
namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart {
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart.PieChart;

    /// <summary>
    /// Each property binds by the camel-case key in its JsonProperty attribute. A missing key
    /// leaves a bool false, an int 0, and an object or list null.
    /// </summary>
    public class ChartSettings {
        [JsonProperty( "autogenerate" )]
        public bool Autogenerate { get; set; }

        [JsonProperty( "defaultDiagramType" )]
        public DiagramType DefaultDiagramType { get; set; }

        [JsonProperty( "legend" )]
        public Legend Legend { get; set; }

        /// <summary>
        /// Each entry carries its own ColumnIndex and DiagramType, which sit alongside
        /// DefaultDiagramType on the root. The list is null when "seriesOptions" is absent.
        /// </summary>
        [JsonProperty( "seriesOptions" )]
        public List<SeriaOptions> SeriesOptions { get; set; }

        [JsonProperty( "showArgumentLabels" )]
        public bool ShowArgumentLabels { get; set; }

        [JsonProperty( "tooltip" )]
        public Tooltip Tooltip { get; set; }

        [JsonProperty( "pie" )]
        public PieOptions Pie { get; set; }

        [JsonProperty( "palette" )]
        public string Palette { get; set; }

        [JsonProperty("useMultipleCharts")]
        public bool UseMultipleCharts { get; set; }

        /// <summary>
        /// MultipleColumns, MultipleRows and CellNumber are plain ints with no range checks here; a
        /// missing key leaves them at 0.
        /// </summary>
        [JsonProperty("multipleColumns")]
        public int MultipleColumns { get; set; }

        [JsonProperty("multipleRows")]
        public int MultipleRows { get; set; }

        [JsonProperty("cellNumber")]
        public int CellNumber { get; set; }

        [JsonProperty("swapAxes")]
        public bool SwapAxes { get; set; }
    }

    public class Legend {
        [JsonProperty( "visible" )]
        public bool Visible { get; set; }

        [JsonProperty( "position" )]
        public Position Position { get; set; }
    }

    /// <summary>
    /// Per-series options. Color is a free-form string, and the "options" key maps to a
    /// SeriaSettings object.
    /// </summary>
    public class SeriaOptions {
        [JsonProperty( "color" )]
        public string Color { get; set; }

        [JsonProperty( "columnIndex" )]
        public int ColumnIndex { get; set; }

        [JsonProperty( "diagramType" )]
        public DiagramType DiagramType { get; set; }

        [JsonProperty( "useAdditionalAxis" )]
        public bool UseAdditionalAxis { get; set; }

        [JsonProperty( "options" )]
        public SeriaSettings Options { get; set; }
    }

    public class Tooltip {
        [JsonProperty( "enabled" )]
        public bool Enabled { get; set; }
    }
}
