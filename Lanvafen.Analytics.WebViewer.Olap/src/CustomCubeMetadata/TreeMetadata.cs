using System.Collections.Generic;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// The root list of the metadata tree: the measures, then the KPIs, then the named sets, then
    /// the dimensions, each part as it is given.
    /// </summary>
    public class TreeMetadata : List<object>
    {
        public TreeMetadata(List<object> measures, List<object> kpis, List<object> sets, IEnumerable<Dimension> dimensions)
        {
            AddRange(measures);
            AddRange(kpis);
            AddRange(sets);
            AddRange(dimensions);
        }
    }
}
