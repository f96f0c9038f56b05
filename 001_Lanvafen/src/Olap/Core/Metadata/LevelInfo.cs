using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    public class LevelInfo : InfoBase
    {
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
    }
}
