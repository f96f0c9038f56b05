/*
 * Bundles a hierarchy name with the members whose properties are wanted and the level properties
 * to read for them.
 */
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.PivotEditor
{
    /// <summary>
    /// The members of one hierarchy whose properties are asked for.
    /// </summary>
    public class CustomPropertiesHierarchy
    {
        public CustomPropertiesHierarchy(List<LevelPropertyInfo> properties, string hierarchy, List<MemberData> members)
        {
            // The constructor keeps the caller's lists by reference, so later changes to them show
            // through here.
            Properties = properties;
            Hierarchy = hierarchy;
            Members = members;
        }

        public string Hierarchy { get; set; }

        public List<MemberData> Members { get; set; }

        public List<LevelPropertyInfo> Properties { get; set; }
    }
}
