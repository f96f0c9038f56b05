using System.Collections.Generic;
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
    }
}
