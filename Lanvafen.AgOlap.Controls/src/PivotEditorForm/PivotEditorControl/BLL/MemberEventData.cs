/*
 * Describes one member on an axis: the member, its positions and cells, the axis, and the member's
 * index among the axis hierarchies. Derived properties read from these stored references on each
 * access. The current position is picked lazily as the first position.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL
{
    using System.Collections.Generic;
    using System.Linq;

    using Lanvafen.Olap.Core.Data;

    public class MemberEventData
    {
        private PositionData _currentPosition;

        public MemberEventData(List<CellData> cells, List<PositionData> positions, MemberData data, int memberDataPositionIndex, AxisData axis)
        {
            Cells = cells;
            Positions = positions;
            Data = data;
            MemberDataPositionIndex = memberDataPositionIndex;
            Axis = axis;
        }

        public List<CellData> Cells { get; private set; }

        public List<PositionData> Positions { get; private set; }

        public MemberData Data { get; private set; }

        public AxisData Axis { get; private set; }

        /// <summary>
        /// Лучшая позиция для member.
        /// </summary>
        public PositionData CurrentPosition
        {
            // Cached after the first non-null result; an empty Positions list yields null, and the
            // lookup runs again on the next read.
            get { return _currentPosition ?? (_currentPosition = Positions.FirstOrDefault()); }
        }

        public HierarchyDescription CurrentHierarchy
        {
            // The member index doubles as an index into Axis.Hierarchies, e.g. 1 picks the second
            // hierarchy of the axis.
            get { return Axis.Hierarchies[MemberDataPositionIndex]; }
        }

        public int MemberDataPositionIndex { get; private set; }

        public AxesLocation Location
        {
            get { return (AxesLocation)(Axis.AxisNum); }
        }

        /// <summary>
        /// Номер. в. Axis позиции в. Axis.Positions.
        /// </summary>
        public int IndexInAxisFirstPosition
        {
            // First() throws on an empty Positions list, and the index is found by searching
            // Axis.Positions on every read.
            get { return Axis.Positions.IndexOf(Positions.First()); }
        }

        /// <summary>
        /// Номер. в. Axis последней позиции в. Axis.Positions.
        /// </summary>
        public int IndexInAxisLastPosition
        {
            get { return Axis.Positions.IndexOf(Positions.Last()); }
        }
    }
}
