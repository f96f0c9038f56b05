using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The member that a drill action is on: its axis, its names, and the members of its tuple
    /// that it stands under (Ancestors). Two infos are equal when all of these are.
    /// </summary>
    public class ActionMemberInfo : IEquatable<ActionMemberInfo>
    {
        public ActionMemberInfo(AxisType axisType, string uniqueName, string hierarchyUniqueName, string levelName,
            int levelDepth, IEnumerable<ActionMemberInfo> ancestors)
        {
            AxisType = axisType;
            UniqueName = uniqueName;
            HierarchyUniqueName = hierarchyUniqueName;
            LevelName = levelName;
            LevelDepth = levelDepth;
            Ancestors = ancestors.ToList();
        }

        public AxisType AxisType { get; private set; }

        public string UniqueName { get; private set; }

        public string HierarchyUniqueName { get; private set; }

        public string LevelName { get; private set; }

        public int LevelDepth { get; private set; }

        public List<ActionMemberInfo> Ancestors { get; private set; }

        public bool Equals(ActionMemberInfo other)
        {
            return other != null
                && other.AxisType == AxisType
                && other.UniqueName == UniqueName
                && other.HierarchyUniqueName == HierarchyUniqueName
                && other.Ancestors.SequenceEqual(Ancestors);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ActionMemberInfo);
        }

        public override int GetHashCode()
        {
            return (UniqueName ?? string.Empty).GetHashCode() ^ AxisType.GetHashCode();
        }
    }
}
