using System.Collections.Generic;
using System.Drawing;
using UILibrary.Olap.UITestApplication.Web.Svg;

namespace Lanvafen.AgOlap.Controls.PivotGrid
{
    /// <summary>
    /// The grid's look in each of the themes, by the theme's name, as an export hands it to the
    /// server: the cell size and font of the grid, and its header and border colours.
    /// </summary>
    public static class PivotGridOptionsResource
    {
        public static readonly Dictionary<string, PivotGridOptions> ThemeOptions = new Dictionary<string, PivotGridOptions>
        {
            { "Metro UI Light", CreateOptions(Color.Gainsboro, Color.DarkGray) },
            { "Metro UI Dark", CreateOptions(Color.DimGray, Color.Gray) }
        };

        private static PivotGridOptions CreateOptions(Color headerBackground, Color borderStroke)
        {
            return new PivotGridOptions
            {
                CellHeight = 22,
                CellWidth = 104,
                FontName = "Portable User Interface",
                FontSize = 11,
                GridLineWidth = 1,
                HeaderBackground = headerBackground,
                BorderStroke = borderStroke
            };
        }
    }
}
