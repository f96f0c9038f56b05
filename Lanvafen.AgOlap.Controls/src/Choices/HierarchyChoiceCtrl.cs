/*
 * Lists the hierarchies of one dimension and reports which one the user picks. Initialize starts
 * an asynchronous cube-metadata load through OlapDataLoader, so Connection, CubeName,
 * DimensionUniqueName and OlapDataLoader must be set first. The continuation fills the ListBox
 * with items sorted by caption, each keeping its HierarchyInfo in Tag. A selection change reads
 * that Tag back into SelectedInfo and raises SelectedItemChanged. A double click raises
 * ApplySelection only while something is selected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// List of a dimension's hierarchies from the cube's metadata; the selected one is the choice,
    /// and a double click asks to apply it.
    /// </summary>
    public class HierarchyChoiceCtrl : AgControlBase, IChoiceControl
    {
        private readonly ListBox _list = new ListBox();
        /// <summary>
        /// Raised by each Initialize, so that answers to an earlier one are dropped.
        /// </summary>
        private int _generation;

        public HierarchyChoiceCtrl()
        {
            _list.SelectionChanged += OnListSelectionChanged;
            _list.MouseDoubleClick += OnListMouseDoubleClick;
            Content = _list;
        }

        public string Connection { get; set; }

        public string CubeName { get; set; }

        public string DimensionUniqueName { get; set; }

        public IDataLoader OlapDataLoader { get; set; }

        public HierarchyInfo SelectedInfo { get; private set; }

        public bool IsReadyToSelection
        {
            get { return SelectedInfo != null; }
        }

        /// <summary>
        /// Raised by a double click on a hierarchy.
        /// </summary>
        public event EventHandler ApplySelection;

        public event EventHandler<ItemEventArgs> SelectedItemChanged;

        /// <summary>
        /// Loads the cube's metadata and lists the hierarchies of the dimension by caption.
        /// </summary>
        public void Initialize()
        {
            // Taken before the list is cleared: if Initialize runs twice, the calls get 1 and 2,
            // and when the first load finishes _generation is already 2, so that load adds
            // nothing.
            int generation = ++_generation;
            // Emptying the list drops any selection, so SelectedInfo no longer points at a
            // hierarchy from an older load.
            _list.Items.Clear();
            var args = CommandHelper.CreateGetCubeMetadataArgs(Connection, CubeName, MetadataQueryType.GetCubeMetadata);
            // The continuation touches the ListBox, so it is scheduled on the synchronization
            // context of the caller, which must therefore be the UI thread.
            OlapDataLoader.CreateLoadTask(args).ContinueWith(t =>
            {
                if (generation != _generation)
                {
                    return;
                }
                // A failed load is only logged; the list stays empty and no event is raised.
                if (t.IsFaulted)
                {
                    LogManager.LogError(this, t.Exception.GetBaseException());
                    return;
                }
                var cube = CubeDefInfo.Deserialize(t.Result);
                var dimension = cube == null ? null : cube.GetDimension(DimensionUniqueName);
                // A cube that cannot be read, or a dimension it lacks, also leaves the list empty
                // without any error.
                if (dimension == null)
                {
                    return;
                }
                foreach (var hierarchy in dimension.Hierarchies.OrderBy(h => h.Caption))
                {
                    _list.Items.Add(new ListBoxItem
                    {
                        Tag = hierarchy,
                        Content = new ImageTextContent { Text = hierarchy.Caption, ImageSource = OlapInfoIconHelper.GetIcon(hierarchy) }
                    });
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = _list.SelectedItem as ListBoxItem;
            // The cast relies on every item's Tag being a HierarchyInfo, which holds because only
            // Initialize adds items.
            SelectedInfo = item == null ? null : (HierarchyInfo)item.Tag;
            var handler = SelectedItemChanged;
            if (handler != null)
            {
                handler(this, new ItemEventArgs(SelectedInfo));
            }
        }

        private void OnListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var handler = ApplySelection;
            // With nothing selected, a double click does nothing.
            if (SelectedInfo != null && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
