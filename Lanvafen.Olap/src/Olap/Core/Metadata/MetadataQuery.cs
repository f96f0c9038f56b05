using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A request for metadata: QueryType says what, the names say of which object.
    /// </summary>
    public class MetadataQuery : OlapActionBase
    {
        public MetadataQuery()
        {
            ActionType = OlapActionTypes.GetMetadata;
        }

        public MetadataQueryType QueryType { get; set; }

        public string CubeName { get; set; }

        public string DimensionUniqueName { get; set; }

        public string HierarchyUniqueName { get; set; }

        public string LevelUniqueName { get; set; }
    }
}
