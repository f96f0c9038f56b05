using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A measure group, with the unique names of its dimensions and measures and the names of its
    /// KPIs.
    /// </summary>
    public class MeasureGroupInfo : InfoBase
    {
        public MeasureGroupInfo()
        {
            Dimensions = new List<string>();
            Measures = new List<string>();
            Kpis = new List<string>();
            IsVisible = true;
        }

        /// <summary>
        /// False for a group that the cube hides from its users.
        /// </summary>
        public bool IsVisible { get; set; }

        public List<string> Dimensions { get; set; }

        public List<string> Measures { get; set; }

        public List<string> Kpis { get; set; }
    }
}
