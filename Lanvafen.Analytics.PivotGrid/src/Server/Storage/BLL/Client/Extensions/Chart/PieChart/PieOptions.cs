/*
 * Object model for a pie chart's options as stored in JSON. PieOptions holds the header title,
 * canvas size, tooltips, animation effects, minimum height, labels, series list and legend, and
 * each nested class maps one JSON object by its camelCase key. Label parts come from the
 * LabelsSettings classes, and SeriaSettings reuses Tooltips from here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart.PieChart
{
    public class PieOptions
    {
        [JsonProperty("header")]
        public Header Header { get; set; }

        [JsonProperty("size")]
        public Size Size { get; set; }

        [JsonProperty("tooltips")]
        public Tooltips Tooltips { get; set; }

        [JsonProperty("effects")]
        public Effects Effects { get; set; }

        /// <summary>
        /// MinHeight, like the other short sizes here, is Int16, so values outside -32768 to 32767
        /// cannot be deserialized.
        /// </summary>
        [JsonProperty("minHeight")]
        public short MinHeight { get; set; }

        [JsonProperty("labels")]
        public Labels Labels { get; set; }

        /// <summary>
        /// Each entry pairs a series title with an index, and this class does not relate the index
        /// to the position in the list.
        /// </summary>
        [JsonProperty("pieSeries")]
        public List<PieSeria> PieSeries { get; set; }

        [JsonProperty("legend")]
        public Legend Legend { get; set; }

    }

    public class Header
    {
        [JsonProperty("title")] 
        public HeaderTitle Title { get; set; }
    }

    public class HeaderTitle
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("fontSize")]
        public short FontSize { get; set; }

        [JsonProperty("font")]
        public string Font { get; set; }
    }

    public class Size
    {
        [JsonProperty("canvasHeight")]
        public short CanvasHeight { get; set; }

        [JsonProperty("canvasWidth")]
        public short CanvasWidth { get; set; }

        /// <summary>
        /// The radii are strings instead of numbers, so the text the client sends is kept unchanged
        /// here.
        /// </summary>
        [JsonProperty("pieInnerRadius")]
        public string PieInnerRadius { get; set; }

        [JsonProperty("pieOuterRadius")]
        public string PieOuterRadius { get; set; }
    }

    public class Tooltips
    {
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// The property named String is mapped to the JSON key "string".
        /// </summary>
        [JsonProperty("string")]
        public string String { get; set; }

        [JsonProperty("styles")]
        public TooltipsStyles Styles { get; set; }
    }

    public class TooltipsStyles
    {
        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

        /// <summary>
        /// Opacity is the only float in this file; the other numeric settings are short.
        /// </summary>
        [JsonProperty("backgroundOpacity")]
        public float BackgroundOpacity { get; set; }

        [JsonProperty("color")]
        public string Color{ get; set; }

        [JsonProperty("fontSize")]
        public short FontSize { get; set; }

        [JsonProperty("padding")]
        public short Padding { get; set; }
    }

    public class Effects
    {
        [JsonProperty("load")]
        public Effect Load { get; set; }

        [JsonProperty("pullOutSegmentOnClick")]
        public Effect PullOutSegmentOnClick { get; set; }
       
    }

    /// <summary>
    /// One effect setting, used both for the load animation and for pulling a segment out on click.
    /// EffectName is stored under the JSON key "effect".
    /// </summary>
    public class Effect
    {
        [JsonProperty("effect")]
        public string EffectName { get; set; }

        [JsonProperty("speed")]
        public short Speed { get; set; }

        [JsonProperty("size")]
        public short Size { get; set; }
    }

    /// <summary>
    /// Each property points to a class from the LabelsSettings namespace, referenced by qualified
    /// name.
    /// </summary>
    public class Labels
    {
        [JsonProperty("outer")]
        public LabelsSettings.OuterLabel Outer { get; set; }

        [JsonProperty("inner")]
        public LabelsSettings.InnerLabel Inner { get; set; }

        [JsonProperty("mainLabel")]
        public LabelsSettings.MainLabel MainLabel { get; set; }

        [JsonProperty("percentage")]
        public LabelsSettings.Percentage Percentage { get; set; }

        [JsonProperty("value")]
        public LabelsSettings.Value Value  { get; set; }

        [JsonProperty("lines")]
        public LabelsSettings.Lines Lines { get; set; }

        [JsonProperty("truncation")]
        public LabelsSettings.Truncation Truncation { get; set; }
    }


    public class PieSeria
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("index")]
        public short Index { get; set; }
    }
}
