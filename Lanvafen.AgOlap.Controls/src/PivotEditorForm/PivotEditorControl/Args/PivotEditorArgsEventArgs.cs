/*
 * Event argument types raised by the pivot editor control. They carry axes with optional
 * callbacks, per-hierarchy custom properties, the hierarchy and axis behind a header, a member
 * with its cells and positions, and the axis type of a property header. Every value is set in a
 * constructor and exposed read-only.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args
{
    #region #region

    using System;
    using System.Collections.Generic;

    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
    using Lanvafen.Olap.Core.Data;
    using Lanvafen.Olap.Core.Exceptions;
    using Lanvafen.Olap.Mdx;

    #endregion

    public class AxesEventArgs : EventArgs
    {
        private readonly Action<AdomdResponseException> _onError;
        private readonly Action<CellSetData> _onSelectCompleted;

        /// <summary>
        /// Leaves both callbacks null, so a handler must check OnSelectCompleted and OnError before
        /// invoking them.
        /// </summary>
        public AxesEventArgs(IEnumerable<AxisData> axes)
        {
            Axes = axes;
        }

        /// <summary>
        /// Chains to the axes-only constructor, then stores the callbacks: OnSelectCompleted takes
        /// a CellSetData and OnError an AdomdResponseException.
        /// </summary>
        public AxesEventArgs(IEnumerable<AxisData> axes, Action<CellSetData> onSelectCompleted, Action<AdomdResponseException> onErrorAction)
            : this(axes)
        {
            _onSelectCompleted = onSelectCompleted;
            _onError = onErrorAction;
        }

        public IEnumerable<AxisData> Axes { get; private set; }

        public Action<CellSetData> OnSelectCompleted
        {
            get { return _onSelectCompleted; }
        }

        public Action<AdomdResponseException> OnError
        {
            get { return _onError; }
        }
    }

    internal class CustomPropertiesArgs : EventArgs
    {
        public CustomPropertiesArgs(List<HierarchyCustomProperties> hierarchyCustomProps)
        {
            HierarchyCustomProps = hierarchyCustomProps;
        }

        public List<HierarchyCustomProperties> HierarchyCustomProps { get; private set; }
    }

    /// <summary>
    /// Информация об иерархии, для которой вызвано событие.
    /// </summary>
    public class HierarchyHeaderEventArgs : EventArgs
    {
        public readonly HierarchyDescription Hierarchy;

        /// <summary>
        /// The axis data as given by the caller; this type does not check that the hierarchy is
        /// actually on it.
        /// </summary>
        public readonly AxisData AxisData;

        /// <param name="hierarchy">Событие возникло для этой иерархии.</param>
        /// <param name="axisData">Оси, содержащие указанную иерархию.</param>
        public HierarchyHeaderEventArgs(HierarchyDescription hierarchy, AxisData axisData)
        {
            Hierarchy = hierarchy;
            AxisData = axisData;
        }
    }

    public class MemberEventArgs : EventArgs
    {
        public MemberEventArgs(List<CellData> cells, List<PositionData> positions, MemberData data, int indexPositionMemberData, AxisData axisData)
        {
            // Wraps its arguments unchanged into a BLL.MemberEventData, which derives the current
            // position, hierarchy and axis indexes from them.
            Data = new BLL.MemberEventData(cells, positions, data, indexPositionMemberData, axisData);
        }

        /// <summary>
        /// информация о member
        /// </summary>
        public BLL.MemberEventData Data { get; private set; }
    }

    public class PropertyHeaderEventArgs : EventArgs
    {
        public readonly AxisType AxisType;

        public PropertyHeaderEventArgs(AxisType axisType)
        {
            AxisType = axisType;
        }
    }
}
