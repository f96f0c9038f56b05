// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a fact row of a cube (from the file, or a writeback
// row that UPDATE CUBE adds on a session).
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleFact
    {
        public SampleFact(SampleCube cube, SampleMember[] leaves, double?[] values)
        {
            Cube = cube;
            Leaves = leaves;
            Values = values;
        }

        public SampleCube Cube { get; private set; }

        /// <summary>The row's leaf member of each hierarchy, by hierarchy index (null for the measures).</summary>
        public SampleMember[] Leaves { get; private set; }

        /// <summary>By measure index; null where the row has no value.</summary>
        public double?[] Values { get; private set; }

        public static SampleFact Read(SampleCube cube, XElement row)
        {
            var leaves = cube.Hierarchies.Select(h => h.IsMeasures ? null
                : (SampleMember)cube.Find(h.LeafLevel.UniqueName + ".&" + SampleHierarchy.Bracket((string)row.Attribute(h.DimensionName))))
                .ToArray();
            var values = cube.Measures.Members.Select(m => (string)row.Attribute(m.Column))
                .Select(v => v == null ? (double?)null : double.Parse(v, CultureInfo.InvariantCulture))
                .ToArray();
            return new SampleFact(cube, leaves, values);
        }
    }
}
