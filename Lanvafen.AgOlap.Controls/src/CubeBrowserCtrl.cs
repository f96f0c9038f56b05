using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using garsaNex.XamlCore;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Tree of a cube's metadata to drag into the query designer: measure groups with their
    /// measures, dimensions with their hierarchies and levels (built by CubeBrowserBuilder, the
    /// children of a node on its first opening), then the KPIs with their parts, the named sets and
    /// the user's calculated members and sets. Objects named in MetadataFilterList are left out.
    /// A drag of a node is reported with offsets and changes in host coordinates.
    /// </summary>
    public class CubeBrowserCtrl : AgControlBase
    {
        private readonly CustomTree _tree = new CustomTree();
        private NodeBuilder _builder;
        private CubeDefInfo _cubeInfo;
        private List<CalcMemberInfo> _calculatedMembers;
        private List<CalculatedNamedSetInfo> _calculatedNamedSets;
        private CustomTreeNode _dragNode;
        private bool _isDragging;
        private Point _dragOrigin;
        private Point _dragLast;

        public CubeBrowserCtrl()
        {
            _tree.PreviewMouseLeftButtonDown += OnTreeMouseLeftButtonDown;
            _tree.PreviewMouseMove += OnTreeMouseMove;
            _tree.PreviewMouseLeftButtonUp += OnTreeMouseLeftButtonUp;
            _tree.LostMouseCapture += OnTreeLostMouseCapture;
            Content = _tree;
        }

        public event EventHandler<DragNodeArgs<DragStartedEventArgsTarget>> DragStarted;

        public event EventHandler<DragNodeArgs<DragDeltaEventArgsTarget>> DragDelta;

        public event EventHandler<DragNodeArgs<DragCompletedEventArgsTarget>> DragCompleted;

        public CubeDefInfo CubeInfo
        {
            get { return _cubeInfo; }
            set
            {
                _cubeInfo = value;
                BuildTree();
            }
        }

        public MetadataFilterList MetadataFilterList { get; set; }

        public List<CalcMemberInfo> CalculatedMembers
        {
            get { return _calculatedMembers; }
            set
            {
                _calculatedMembers = value;
                BuildTree();
            }
        }

        public List<CalculatedNamedSetInfo> CalculatedNamedSets
        {
            get { return _calculatedNamedSets; }
            set
            {
                _calculatedNamedSets = value;
                BuildTree();
            }
        }

        private bool IsShown(InfoBase info)
        {
            return MetadataFilterList == null || !MetadataFilterList.Contains(info.UniqueName);
        }

        private void BuildTree()
        {
            _tree.ClearNodes();
            _builder = new NodeBuilder(this);
            if (_cubeInfo != null)
            {
                CubeBrowserBuilder.Build(_cubeInfo, _builder, DataType.Measure | DataType.Dimension | DataType.Hierarchy | DataType.Level);
                foreach (var kpi in (_cubeInfo.Kpis ?? new List<KpiInfo>()).Where(IsShown).OrderBy(k => k.Caption))
                {
                    var kpiNode = new KpiTreeNode(kpi);
                    kpiNode.AddChildNode(new KpiValueTreeNode(kpi));
                    kpiNode.AddChildNode(new KpiGoalTreeNode(kpi));
                    kpiNode.AddChildNode(new KpiStatusTreeNode(kpi));
                    kpiNode.AddChildNode(new KpiTrendTreeNode(kpi));
                    _tree.AddChildNode(kpiNode);
                }
                foreach (var namedSet in (_cubeInfo.NamedSets ?? new List<NamedSetInfo>()).Where(IsShown).OrderBy(s => s.Caption))
                    _tree.AddChildNode(new NamedSetTreeNode(namedSet));
            }
            foreach (var calculatedMember in _calculatedMembers ?? new List<CalcMemberInfo>())
                _tree.AddChildNode(new CalculatedMemberTreeNode(calculatedMember));
            foreach (var calculatedNamedSet in _calculatedNamedSets ?? new List<CalculatedNamedSetInfo>())
                _tree.AddChildNode(new CalculatedNamedSetTreeNode(calculatedNamedSet));
        }

        private Point GetHostPosition(MouseEventArgs e)
        {
            return UIHelper.TransformToHost(_tree).Transform(e.GetPosition(_tree));
        }

        private void OnTreeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            _dragNode = source == null ? null : source.VisualAncestorsAndSelf().OfType<TreeViewItem>().FirstOrDefault() as CustomTreeNode;
            _dragOrigin = _dragLast = GetHostPosition(e);
        }

        /// <summary>
        /// A drag starts once the mouse, pressed on a node, has gone the system's drag distance; a
        /// dimension's hierarchies are loaded then, so that it can be dropped as its first one.
        /// </summary>
        private void OnTreeMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragNode == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var position = GetHostPosition(e);
            if (!_isDragging)
            {
                if (Math.Abs(position.X - _dragOrigin.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(position.Y - _dragOrigin.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                _isDragging = true;
                if (_dragNode is DimensionTreeNode)
                    _builder.EnsureLoaded(_dragNode);
                _tree.CaptureMouse();
                var started = DragStarted;
                if (started != null)
                    started(this, new DragNodeArgs<DragStartedEventArgsTarget>(_dragNode, new DragStartedEventArgsTarget(_dragOrigin.X, _dragOrigin.Y)));
            }
            var delta = DragDelta;
            if (delta != null)
                delta(this, new DragNodeArgs<DragDeltaEventArgsTarget>(_dragNode, new DragDeltaEventArgsTarget(position.X - _dragLast.X, position.Y - _dragLast.Y)));
            _dragLast = position;
            e.Handled = true;
        }

        private void OnTreeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EndDrag(false);
        }

        /// <summary>
        /// Only the tree's own capture, taken for a drag, ends one; a child's (an expander's) does
        /// not.
        /// </summary>
        private void OnTreeLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (e.OriginalSource == _tree)
                EndDrag(true);
        }

        private void EndDrag(bool canceled)
        {
            var node = _dragNode;
            var wasDragging = _isDragging;
            _dragNode = null;
            _isDragging = false;
            if (!wasDragging)
                return;
            _tree.ReleaseMouseCapture();
            var completed = DragCompleted;
            if (completed != null)
                completed(this, new DragNodeArgs<DragCompletedEventArgsTarget>(node, new DragCompletedEventArgsTarget(canceled)));
        }

        /// <summary>
        /// Makes the browser's nodes for CubeBrowserBuilder. Each item the builder makes is a key
        /// for the node shown in its place: a folder node once it has a caption, then the node of
        /// its metadata object once that is known. A key that gets neither (a placeholder child)
        /// is shown itself.
        /// </summary>
        private class NodeBuilder : CubeBrowserItemControlBuilder<TreeViewItem>
        {
            private readonly CubeBrowserCtrl _owner;
            private readonly Dictionary<TreeViewItem, TreeViewItem> _nodes = new Dictionary<TreeViewItem, TreeViewItem>();

            public NodeBuilder(CubeBrowserCtrl owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Builds the children of the node now, if the builder left them for its first opening.
            /// </summary>
            public void EnsureLoaded(TreeViewItem node)
            {
                var key = _nodes.FirstOrDefault(p => p.Value == node).Key;
                if (key != null)
                    CubeBrowserBuilder.EnsureLoaded(key);
            }

            public override void InitializeItem(TreeViewItem item, string header, ImageSource icon)
            {
                _nodes[item] = new CustomTreeNode(header, icon);
            }

            public override void InitializeInfoBase(TreeViewItem item, InfoBase infoBase)
            {
                var node = CreateNode(infoBase);
                if (node != null)
                    _nodes[item] = node;
            }

            public override void AddItem(TreeViewItem parent, TreeViewItem item)
            {
                if (IsShown(item))
                    GetNode(parent).Items.Add(GetNode(item));
            }

            public override void AddItem(TreeViewItem item)
            {
                if (IsShown(item))
                    _owner._tree.Items.Add(GetNode(item));
            }

            public override void InvokeOnOpen(TreeViewItem item, Action action)
            {
                var node = GetNode(item);
                RoutedEventHandler openHandler = null;
                openHandler = (sender, args) =>
                {
                    node.Expanded -= openHandler;
                    action();
                };
                node.Expanded += openHandler;
            }

            public override void ClearItems(TreeViewItem item)
            {
                GetNode(item).Items.Clear();
            }

            private TreeViewItem GetNode(TreeViewItem item)
            {
                TreeViewItem node;
                return _nodes.TryGetValue(item, out node) ? node : item;
            }

            private bool IsShown(TreeViewItem item)
            {
                var node = GetNode(item) as InfoBaseTreeNode;
                return node == null || _owner.IsShown(node.Info);
            }

            private static InfoBaseTreeNode CreateNode(InfoBase info)
            {
                if (info is DimensionInfo)
                    return new DimensionTreeNode((DimensionInfo)info);
                if (info is HierarchyInfo)
                    return new HierarchyTreeNode((HierarchyInfo)info);
                if (info is LevelInfo)
                    return new LevelTreeNode((LevelInfo)info);
                if (info is MeasureInfo)
                    return new MeasureTreeNode((MeasureInfo)info);
                return null;
            }
        }
    }
}
