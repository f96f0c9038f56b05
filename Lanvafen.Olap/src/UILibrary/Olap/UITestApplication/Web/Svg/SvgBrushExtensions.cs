using System.Drawing;
using Svg;

namespace UILibrary.Olap.UITestApplication.Web.Svg
{
    /// <summary>
    /// The grid's colours as SVG paint.
    /// </summary>
    public static class SvgBrushExtensions
    {
        public static SvgPaintServer ToSvgBrush(this Color color)
        {
            return new SvgColourServer(color);
        }

        /// <summary>
        /// The paint that fills the element. The grid's colours are solid, and a solid colour
        /// fills any element as it is; only a gradient would have to be laid over the element.
        /// </summary>
        public static SvgPaintServer ProcessGradientBrush(this SvgPaintServer brush, SvgElement element)
        {
            return brush;
        }
    }
}
