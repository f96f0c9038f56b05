using System.Collections.Generic;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    public class LevelInfo : InfoBase
    {
        public LevelInfo()
        {
            LevelProperties = new List<LevelPropertyInfo>();
        }

        /// <summary>
        /// The level's depth in its hierarchy, 0 for the top level.
        /// </summary>
        public int LevelNumber { get; set; }

        public LevelInfoTypeEnum LevelType { get; set; }

        public long MemberCount { get; set; }

        /// <summary>
        /// The unique name of the level's hierarchy.
        /// </summary>
        public string ParentHirerachyId { get; set; }

        /// <summary>
        /// The level's member properties; filled only when the cube's metadata was asked for with
        /// them (GetCubeMetadata_AllMembers).
        /// </summary>
        public List<LevelPropertyInfo> LevelProperties { get; set; }
    }
}
