using System.Drawing;

namespace UILibrary.Olap.UITestApplication.Web.Svg
{
    /// <summary>
    /// How SvgBuilder draws a pivot grid: the cell size, the font, the grid lines and the colours of
    /// the header band and of the borders.
    /// </summary>
    public class PivotGridOptions
    {
        public PivotGridOptions()
        {
            HeaderBackground = Color.Gainsboro;
            BorderStroke = Color.DarkGray;
        }

        public int CellHeight { get; set; }

        public int CellWidth { get; set; }

        public string FontName { get; set; }

        public int FontSize { get; set; }

        public int GridLineWidth { get; set; }

        public Color HeaderBackground { get; set; }

        public Color BorderStroke { get; set; }
    }
}
