/*
 * Header range for one member on an axis, keeping the axis type, member data, the member's
 * position index and a minimum depth. All of these are fixed at construction and exposed
 * read-only. Its only other behavior is the highlight state inherited from HeaderCellRange.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Mdx;


    public class MemberCellRange : HeaderCellRange
    {
        private readonly AxisType _axisType;
        private readonly MemberData _memberData;
        private readonly int _indexPositionMemberData;
        private readonly int _minDepth;

        public MemberCellRange(AxisType axisType, MemberData memberData, int indexPositionMemberData, int minDepth)
        {
            _axisType = axisType;
            _memberData = memberData;
            _indexPositionMemberData = indexPositionMemberData;
            _minDepth = minDepth;
        }

        public int MinDepth
        {
            get { return _minDepth; }
        }

        public AxisType AxisType
        {
            get { return _axisType; }
        }

        public MemberData MemberData
        {
            get { return _memberData; }
        }

        public int IndexPositionMemberData
        {
            get { return _indexPositionMemberData; }
        }
    }
}
