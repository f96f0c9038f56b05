using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    public class HierarchyInfo : InfoBase
    {
        public HierarchyInfo()
        {
            Levels = new List<LevelInfo>();
        }

        public string DisplayFolder { get; set; }

        public string DefaultMember { get; set; }

        public HierarchyInfoOrigin HierarchyOrigin { get; set; }

        public List<LevelInfo> Levels { get; set; }

        /// <summary>
        /// The level with the unique name; null when the hierarchy has none.
        /// </summary>
        public LevelInfo GetLevel(string uniqueName)
        {
            return Levels.FirstOrDefault(l => l.UniqueName == uniqueName);
        }

        /// <summary>
        /// The member properties of the level with the unique name, or of all the levels when the
        /// name is empty, by their unique names.
        /// </summary>
        public Dictionary<string, LevelPropertyInfo> GetLevelProperties(string levelUniqueName)
        {
            var result = new Dictionary<string, LevelPropertyInfo>();
            foreach (var level in Levels.Where(l => string.IsNullOrEmpty(levelUniqueName) || l.UniqueName == levelUniqueName))
            {
                foreach (var property in level.LevelProperties)
                    result[property.UniqueName] = property;
            }
            return result;
        }
    }
}
