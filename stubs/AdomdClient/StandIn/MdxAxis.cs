// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: an axis of a SELECT.
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxAxis
    {
        public int Ordinal { get; set; }

        public bool NonEmpty { get; set; }

        public MdxExpression Set { get; set; }

        /// <summary>Names: KEY0 and the like in one part, a level's property as the level's name and the property's.</summary>
        public List<MdxExpression> DimensionProperties { get; set; }
    }
}
