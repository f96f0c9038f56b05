using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A member of a cell set's axis. Properties hold the member's intrinsic properties,
    /// MemberProperties those asked for by DIMENSION PROPERTIES.
    /// </summary>
    public class MemberData : IMdxSupport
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

        /// <summary>
        /// The member's CUSTOM_ROLLUP property (its own rollup formula); null when it has none.
        /// </summary>
        public string Custom_Rollup
        {
            get { return GetMemberPropertyText("CUSTOM_ROLLUP"); }
        }

        /// <summary>
        /// The member's UNARY_OPERATOR property (how it adds to its parent); null when it has none.
        /// </summary>
        public string Unary_Operator
        {
            get { return GetMemberPropertyText("UNARY_OPERATOR"); }
        }

        /// <summary>
        /// The DIMENSION PROPERTIES value with the name; null when the query did not ask for it.
        /// </summary>
        public PropertyData GetMemberProperty(string name)
        {
            PropertyData property;
            return name != null && MemberProperties.TryGetValue(name, out property) ? property : null;
        }

        public string ToMdxString()
        {
            return UniqueName;
        }

        private string GetMemberPropertyText(string name)
        {
            var property = GetMemberProperty(name);
            return property != null && property.Value != null ? property.Value.ToString() : null;
        }

        /// <summary>
        /// The DIMENSION PROPERTIES that are the level's own properties, not those every member has.
        /// </summary>
        public List<PropertyData> GetUserProperties()
        {
            return MemberProperties.Values
                .Where(p => !IntrinsicProperties.Contains(p.Name.ToUpperInvariant()) && !Regex.IsMatch(p.Name, "^KEY[0-9]*$", RegexOptions.IgnoreCase))
                .ToList();
        }

        private static readonly string[] IntrinsicProperties =
        {
            "CATALOG_NAME", "CHILDREN_CARDINALITY", "CUBE_NAME", "CUSTOM_ROLLUP", "DESCRIPTION", "DIMENSION_UNIQUE_NAME",
            "HIERARCHY_UNIQUE_NAME", "LEVEL_NUMBER", "LEVEL_UNIQUE_NAME", "MEMBER_CAPTION", "MEMBER_KEY", "MEMBER_NAME",
            "MEMBER_TYPE", "MEMBER_UNIQUE_NAME", "NAME", "PARENT_COUNT", "PARENT_LEVEL", "PARENT_UNIQUE_NAME",
            "SKIPPED_LEVELS", "UNARY_OPERATOR", "UNIQUE_NAME"
        };
    }
}
