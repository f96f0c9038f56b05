using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A member of a cell set's axis. Properties hold the member's intrinsic properties,
    /// MemberProperties those asked for by DIMENSION PROPERTIES.
    /// </summary>
    public class MemberData
    {
        public MemberData()
        {
            Properties = new Dictionary<string, PropertyData>();
            MemberProperties = new Dictionary<string, PropertyData>();
        }

        public string UniqueName { get; set; }

        public string HierarchyUniqueName { get; set; }

        public string Caption { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string LevelName { get; set; }

        public int LevelDepth { get; set; }

        public long ChildCount { get; set; }

        public bool DrilledDown { get; set; }

        public bool ParentSameAsPrevious { get; set; }

        public Dictionary<string, PropertyData> Properties { get; set; }

        public Dictionary<string, PropertyData> MemberProperties { get; set; }
    }
}
