using System.Collections.Generic;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Helpers
{
    /// <summary>
    /// Builds the requests that are sent to the OLAP service.
    /// </summary>
    public static class CommandHelper
    {
        public static MdxQueryArgs CreateMdxQueryArgs(string connection, string query)
        {
            return new MdxQueryArgs
            {
                Connection = connection,
                Query = query,
                Type = QueryTypes.Select
            };
        }

        public static MetadataQuery CreateGetCubeMetadataArgs(string connection, string cubeName, MetadataQueryType queryType)
        {
            return new MetadataQuery
            {
                Connection = connection,
                CubeName = cubeName,
                QueryType = queryType
            };
        }

        public static PerformMemberActionArgs CreatePerformMemberActionArgs(MemberInfo member, int axis,
            MemberActionType action, List<MemberInfo> ancestors)
        {
            return new PerformMemberActionArgs
            {
                Member = member,
                Axis = axis,
                Action = action,
                Ancestors = ancestors
            };
        }
    }
}
