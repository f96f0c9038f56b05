using System;
using Lanvafen.Olap.Common.Utilities.ColorBrush;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The colours of a data cell; null leaves the grid's own.
    /// </summary>
    [Serializable]
    public class CellDataAppearance
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public Color BorderColor { get; set; }
    }
}
