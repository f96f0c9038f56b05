// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a SELECT.
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxSelect
    {
        /// <summary>The calculated members of WITH; null without a WITH clause.</summary>
        public List<MdxCalculatedMember> CalculatedMembers { get; set; }

        /// <summary>The named sets of WITH by unique name; null without a WITH clause.</summary>
        public Dictionary<string, MdxExpression> NamedSets { get; set; }

        public List<MdxAxis> Axes { get; set; }

        /// <summary>Null when FROM holds a sub-select.</summary>
        public string CubeName { get; set; }

        public MdxSelect SubSelect { get; set; }

        public MdxExpression Where { get; set; }

        /// <summary>Null without a CELL PROPERTIES clause.</summary>
        public List<string> CellProperties { get; set; }
    }
}
