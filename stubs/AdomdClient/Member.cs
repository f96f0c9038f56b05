// Stand-in for ADOMD.NET's Member: a member on an axis of a cell set of the stand-in OLAP server, or the parent of one.
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Member
    {
        private const int DrilledDownFlag = 0x10000;
        private const int ParentSameAsPreviousFlag = 0x20000;

        private readonly SampleMember _member;

        internal Member(SampleMember member, bool drilledDown, bool parentSameAsPrevious, IList<MemberProperty> memberProperties)
        {
            _member = member;
            DrilledDown = drilledDown;
            ParentSameAsPrevious = parentSameAsPrevious;
            MemberProperties = new MemberPropertyCollection(memberProperties);

            // The fields that an axis gives of each of its members; DisplayInfo holds the child count and the two flags.
            var displayInfo = System.Math.Min(member.Children.Count, 0xFFFF)
                | (drilledDown ? DrilledDownFlag : 0) | (parentSameAsPrevious ? ParentSameAsPreviousFlag : 0);
            Properties = new PropertyCollection(new[]
            {
                new Property("UName", member.UniqueName),
                new Property("Caption", member.Caption),
                new Property("LName", member.Level.UniqueName),
                new Property("LNum", member.Level.Depth),
                new Property("DisplayInfo", displayInfo)
            });
        }

        public string UniqueName
        {
            get { return _member.UniqueName; }
        }

        public string Name
        {
            get { return _member.Caption; }
        }

        public string Caption
        {
            get { return _member.Caption; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        /// <summary>The unique name of the member's level.</summary>
        public string LevelName
        {
            get { return _member.Level.UniqueName; }
        }

        /// <summary>0 for the All member and the measures.</summary>
        public int LevelDepth
        {
            get { return _member.Level.Depth; }
        }

        public long ChildCount
        {
            get { return _member.Children.Count; }
        }

        /// <summary>A child of the member follows it on the axis.</summary>
        public bool DrilledDown { get; private set; }

        /// <summary>The member before it on the axis has the same parent.</summary>
        public bool ParentSameAsPrevious { get; private set; }

        /// <summary>Null for the All member and the measures.</summary>
        public Member Parent
        {
            get { return _member.Parent == null ? null : new Member(_member.Parent, false, false, new MemberProperty[0]); }
        }

        public PropertyCollection Properties { get; private set; }

        /// <summary>The properties that the axis's DIMENSION PROPERTIES asked for.</summary>
        public MemberPropertyCollection MemberProperties { get; private set; }
    }
}
