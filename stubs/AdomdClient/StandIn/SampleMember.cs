// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a member of a hierarchy, or a measure.
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleMember
    {
        public SampleMember(SampleLevel level, SampleMember parent, string key, string caption, string uniqueName)
        {
            Level = level;
            Parent = parent;
            Key = key;
            Caption = caption;
            UniqueName = uniqueName;
            Children = new List<SampleMember>();
            Properties = new Dictionary<string, string>();
        }

        public SampleLevel Level { get; private set; }

        public SampleHierarchy Hierarchy
        {
            get { return Level.Hierarchy; }
        }

        public SampleMember Parent { get; private set; }

        public List<SampleMember> Children { get; private set; }

        /// <summary>Null for the All member and the measures.</summary>
        public string Key { get; private set; }

        public string Caption { get; private set; }

        public string UniqueName { get; private set; }

        /// <summary>The values of the level's properties.</summary>
        public Dictionary<string, string> Properties { get; private set; }

        public bool IsAll
        {
            get { return Parent == null && !Hierarchy.IsMeasures; }
        }

        // A measure's index in the fact rows' values, its column in the file, format string and type.
        public int MeasureIndex { get; set; }

        public string Column { get; set; }

        public string FormatString { get; set; }

        public bool IsInteger { get; set; }

        /// <summary>True when the leaf is this member or lies below it.</summary>
        public bool Contains(SampleMember leaf)
        {
            for (var member = leaf; member != null; member = member.Parent)
                if (member == this)
                    return true;
            return false;
        }
    }
}
