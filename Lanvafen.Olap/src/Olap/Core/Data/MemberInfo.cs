using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A member as a node of a grid's header tree: Parent is the node it stands under (the member
    /// of the outer hierarchy, or the member it was drilled down from), Children the nodes under it.
    /// </summary>
    [Serializable]
    public class MemberInfo
    {
        public MemberInfo()
        {
            Children = new List<MemberInfo>();
            PropertiesDictionary = new Dictionary<string, object>();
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

        public string ParentUniqueName { get; set; }

        public bool IsCalculated { get; set; }

        public string Custom_Rollup { get; set; }

        public string Unary_Operator { get; set; }

        /// <summary>
        /// True for a member that repeats the one before it in the axis.
        /// </summary>
        public bool IsDublicate { get; set; }

        /// <summary>
        /// The index of the member's position in its axis.
        /// </summary>
        public int MemberIndexInAxis { get; set; }

        public int MemberOrder { get; set; }

        public Dictionary<string, object> PropertiesDictionary { get; set; }

        [JsonIgnore]
        public MemberInfo Parent { get; set; }

        public List<MemberInfo> Children { get; set; }

        /// <summary>
        /// The nodes above this one, nearest first, with this one first when includeSelf.
        /// </summary>
        public List<MemberInfo> GetAncestors(bool includeSelf = true)
        {
            var ancestors = new List<MemberInfo>();
            for (var member = includeSelf ? this : Parent; member != null; member = member.Parent)
                ancestors.Add(member);
            return ancestors;
        }
    }
}
