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

        /// <summary>
        /// Asks for the member properties of a level, or of all the levels of the hierarchy when
        /// levelUniqueName is empty; an empty name leaves that part open (it is sent as none).
        /// </summary>
        public static MetadataQuery CreateLoadLevelPropertiesArgs(string connection, string cubeName,
            string dimensionUniqueName, string hierarchyUniqueName, string levelUniqueName)
        {
            return new MetadataQuery
            {
                Connection = connection,
                CubeName = cubeName,
                DimensionUniqueName = NullIfEmpty(dimensionUniqueName),
                HierarchyUniqueName = NullIfEmpty(hierarchyUniqueName),
                LevelUniqueName = NullIfEmpty(levelUniqueName),
                QueryType = MetadataQueryType.GetLevelProperties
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

        private static string NullIfEmpty(string name)
        {
            return string.IsNullOrEmpty(name) ? null : name;
        }
    }
}
