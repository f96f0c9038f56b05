// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a statement that the server takes. Kind is SELECT,
// DRILLTHROUGH, UPDATE, BEGIN, COMMIT or ROLLBACK (the last three for their TRANSACTION statements).
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxStatement
    {
        public string Kind { get; set; }

        /// <summary>Of SELECT and DRILLTHROUGH.</summary>
        public MdxSelect Select { get; set; }

        /// <summary>Of DRILLTHROUGH MAXROWS; null without it.</summary>
        public int? MaxRows { get; set; }

        /// <summary>Of UPDATE.</summary>
        public string CubeName { get; set; }

        /// <summary>Of UPDATE: each tuple and the value it is set to.</summary>
        public List<KeyValuePair<MdxExpression, double>> Assignments { get; set; }
    }
}
