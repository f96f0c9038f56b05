/*
 * Builds a measure picker on a TreeView. Initialize checks the required properties, clears the
 * tree and the choice, then starts a metadata load and, when a sub-cube is given, an MDX query for
 * the measures it holds. When both tasks end, a continuation on the UI thread drops stale or
 * failed results, narrows the cube to the sub-cube's measures, and passes it to CubeBrowserBuilder
 * with a MeasureItemBuilder that fills the tree. Tree selection sets SelectedInfo, and in
 * multi-select mode the check boxes keep _checked up to date. Tree selection, check box clicks and
 * a finished build each raise SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Measure picker: the cube's measures from its metadata as a tree of measure groups and display
    /// folders, only those the sub-cube holds when one is given. The selected measure is the
    /// choice; with IsMultiSelect the measures have check boxes.
    /// </summary>
    public class MeasureChoiceCtrl : AgControlBase, IChoiceControl
    {
        private readonly TreeView _tree = new TreeView();
        /// <summary>
        /// Checked measures in click order; the click handler removes a measure before it re-adds
        /// it, so each measure appears here at most once.
        /// </summary>
        private readonly List<MeasureInfo> _checked = new List<MeasureInfo>();
        /// <summary>
        /// Raised by each Initialize, so that answers to an earlier one are dropped.
        /// </summary>
        private int _generation;

        public MeasureChoiceCtrl()
        {
            _tree.SelectedItemChanged += OnTreeSelectedItemChanged;
            Content = _tree;
        }

        public string Connection { get; set; }

        /// <summary>
        /// The same as Connection.
        /// </summary>
        public string ConnectionString
        {
            get { return Connection; }
            set { Connection = value; }
        }

        public string CubeName { get; set; }

        /// <summary>
        /// When not empty, only the measures this sub-cube holds are offered.
        /// </summary>
        public string SubCube { get; set; }

        public bool IsMultiSelect { get; set; }

        public IDataLoader OlapDataLoader { get; set; }

        /// <summary>
        /// The measure selected in the tree.
        /// </summary>
        public MeasureInfo SelectedInfo { get; private set; }

        /// <summary>
        /// The checked measures with IsMultiSelect, else the selected one.
        /// </summary>
        public List<MeasureInfo> SelectedMeasures
        {
            get
            {
                if (IsMultiSelect)
                {
                    // A copy, so callers cannot change the control's own list.
                    return _checked.ToList();
                }
                return SelectedInfo == null ? new List<MeasureInfo>() : new List<MeasureInfo> { SelectedInfo };
            }
        }

        public bool IsReadyToSelection
        {
            get { return SelectedMeasures.Count > 0; }
        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Loads the cube's metadata (and, with a sub-cube, the measures it holds) and builds the tree.
        /// </summary>
        public void Initialize()
        {
            // The message names only the first missing property, checked in the order Connection,
            // CubeName, OlapDataLoader.
            if (string.IsNullOrEmpty(Connection) || string.IsNullOrEmpty(CubeName) || OlapDataLoader == null)
            {
                string error = string.Format(Localization.ControlPropertyNotInitialized_Message,
                    string.IsNullOrEmpty(Connection) ? Localization.Connection_PropertyDesc : string.IsNullOrEmpty(CubeName) ? Localization.CubeName_PropertyDesc : "OlapDataLoader");
                LogManager.LogError(this, error);
                throw new ArgumentException(error);
            }

            // The continuation compares this local value with the field. If Initialize is called
            // twice, the first call gets 1 and the second 2; when the first call's tasks finish, 1
            // != 2, so their result is dropped.
            int generation = ++_generation;
            _tree.Items.Clear();
            _checked.Clear();
            SelectedInfo = null;
            // Taken from the calling thread, so Initialize must run on the UI thread for the
            // continuation to touch the tree there.
            var ui = TaskScheduler.FromCurrentSynchronizationContext();
            var metadata = OlapDataLoader.CreateLoadTask(CommandHelper.CreateGetCubeMetadataArgs(Connection, CubeName, MetadataQueryType.GetCubeMetadata));
            // Without a sub-cube, a finished task with a null result lets WhenAll always wait on
            // two tasks; null later means the measures are not narrowed.
            var subCubeMeasures = string.IsNullOrEmpty(SubCube)
                ? Task.FromResult<List<string>>(null)
                : OlapDataLoader.CreateLoadTask(CommandHelper.CreateMdxQueryArgs(Connection,
                    "SELECT [Measures].Members ON 0 FROM " + OlapHelper.ConvertSubCubeToQueryStyle(SubCube)), ReadUniqueNames);
            Task.WhenAll(metadata, subCubeMeasures).ContinueWith(t =>
            {
                if (generation != _generation)
                {
                    return;
                }
                // If either task fails, the error is logged and the tree stays empty.
                if (t.IsFaulted)
                {
                    LogManager.LogError(this, t.Exception.GetBaseException());
                    return;
                }
                var cube = CubeDefInfo.Deserialize(metadata.Result);
                if (cube == null)
                {
                    return;
                }
                // Group name lists are filtered against the narrowed measures, so no group names a
                // measure the tree no longer holds.
                if (subCubeMeasures.Result != null)
                {
                    cube.Measures = cube.Measures.Where(m => subCubeMeasures.Result.Contains(m.UniqueName)).ToList();
                    foreach (var group in cube.MeasureGroups)
                    {
                        group.Measures = group.Measures.Where(name => cube.Measures.Any(m => m.UniqueName == name)).ToList();
                    }
                }
                CubeBrowserBuilder.Build(cube, new MeasureItemBuilder(this), DataType.Measure);
                OnSelectionChanged();
            }, ui);
        }

        /// <summary>
        /// With no cell set or no axis, this returns an empty list rather than null, so every
        /// measure is filtered out.
        /// </summary>
        private static List<string> ReadUniqueNames(CellSetData cellSet)
        {
            if (cellSet == null || cellSet.Axes.Count == 0)
            {
                return new List<string>();
            }
            return cellSet.Axes[0].Members.Values.Select(m => m.UniqueName).ToList();
        }

        private void OnTreeSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            var item = _tree.SelectedItem as OlapTreeViewItem;
            // Group and folder nodes carry no MeasureInfo, so selecting one clears SelectedInfo.
            SelectedInfo = item == null ? null : item.OlapInfo as MeasureInfo;
            OnSelectionChanged();
        }

        protected virtual void OnSelectionChanged()
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the tree's items; with IsMultiSelect a measure's header goes into a check box.
        /// </summary>
        private class MeasureItemBuilder : TreeViewItemCubeBrowserBuilderEx
        {
            private readonly MeasureChoiceCtrl _owner;

            public MeasureItemBuilder(MeasureChoiceCtrl owner)
                : base(owner._tree)
            {
                _owner = owner;
            }

            public override void InitializeInfoBase(TreeViewItem item, InfoBase infoBase)
            {
                base.InitializeInfoBase(item, infoBase);
                var measure = infoBase as MeasureInfo;
                if (measure == null || !_owner.IsMultiSelect)
                {
                    return;
                }
                var check = new CheckBox { Content = item.Header };
                check.Click += (sender, e) =>
                {
                    // Removing first and adding only when checked leaves one entry or none,
                    // whatever the list held before.
                    _owner._checked.Remove(measure);
                    if (check.IsChecked == true)
                    {
                        _owner._checked.Add(measure);
                    }
                    _owner.OnSelectionChanged();
                };
                item.Header = check;
            }
        }
    }
}
