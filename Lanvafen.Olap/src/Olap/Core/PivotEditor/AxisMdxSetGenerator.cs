using System.Linq;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.PivotEditor
{
    /// <summary>
    /// Writes the positions of a cell set's axis back as an MDX set of tuples, so that a query can
    /// ask for exactly that axis again.
    /// </summary>
    public class AxisMdxSetGenerator
    {
        private readonly AxisData _axisData;

        public AxisMdxSetGenerator(AxisData axisData)
        {
            _axisData = axisData;
        }

        /// <summary>
        /// The set that Generate wrote, for example "{([Date].[2024], [Measures].[Amount]), …}".
        /// </summary>
        public string Set { get; private set; }

        public void Generate()
        {
            var tuples = _axisData.Positions.Select(position =>
                "(" + string.Join(", ", position.Members.Select(m => _axisData.Members[m.Id].UniqueName)) + ")");
            Set = "{" + string.Join(", ", tuples) + "}";
        }
    }
}
