/*
 * Lets the user pick a contiguous range of members from one level of an OLAP cube with a range
 * slider, and publishes the choice as a "first:last" unique-name string in ResultSet. Initialize
 * builds an MDX fetcher and a paged virtual list over the level's members. When the list reports
 * its Count, the slider is reset to cover every member and nine tick members are fetched. Each
 * slider move maps a thumb position to a list index and stores that virtual item, and the result
 * string is built only once both end items have been fetched. Zoom buttons narrow the slider's
 * bounds to the current selection or restore the full range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.DataVirtualization;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Providers;

namespace Lanvafen.AgOlap.Controls
{
    public partial class MemberSliderControl : UserControl
    {
        /// <summary>
        /// Backing delegate for ResultSetChanged; the public event's add and remove accessors
        /// forward here.
        /// </summary>
        event EventHandler resultSetChanged;

        /// <summary>
        /// Holds the cube, subcube, hierarchy and level names, and the properties below only
        /// forward to it; CubeName and LevelUniqueName feed every MDX query built in this class.
        /// </summary>
        readonly QueryProvider DataManager = new QueryProvider();

        public string ConnectionString
        {
            get;
            set;
        }

        public string CubeName
        {
            get
            {
                return DataManager.Cube;
            }
            set
            {
                DataManager.Cube = value;
            }
        }

        public string SubCube
        {
            get
            {
                return DataManager.SubCube;
            }
            set
            {
                DataManager.SubCube = value;
            }
        }

        public string HierarchyUniqueName
        {
            get
            {
                return DataManager.HierarchyUniqueName;
            }
            set
            {
                DataManager.HierarchyUniqueName = value;
            }
        }

        public string LevelUniqueName
        {
            get
            {
                return DataManager.LevelUniqueName;
            }
            set
            {
                DataManager.LevelUniqueName = value;
            }
        }

        public string URL
        {
            get;
            set;
        }

        string resultSet;
        public string ResultSet
        {
            get { return resultSet; }
            // Ignores an identical value, so slider moves that land on the same two members raise
            // no duplicate ResultSetChanged.
            private set
            {
                if (resultSet == value)
                {
                    return;
                }
                resultSet = value;
                OnResultSetChanged();
            }
        }

        /// <summary>Raised when the ResultSet property changes</summary>
        public event EventHandler ResultSetChanged
        {
            add { resultSetChanged += value; }
            remove { resultSetChanged -= value; }
        }

        /// <summary>Raises the ResultSetChanged event</summary>
        protected virtual void OnResultSetChanged()
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // leaving a null delegate to invoke.
            EventHandler handler = resultSetChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        IDataLoader m_OlapDataLoader;
        public IDataLoader OlapDataLoader
        {
            get
            {
                // Creates a loader from the current URL on the first read when none was assigned,
                // then keeps it, so URL must be set before that first read.
                return m_OlapDataLoader ?? (m_OlapDataLoader = new OlapDataLoader(URL));
            }
            set
            {
                m_OlapDataLoader = value;
            }
        }

        public MemberSliderControl()
        {
            ConnectionString = string.Empty;
            InitializeComponent();
            // Handlers are attached after InitializeComponent because rangeSlider and the zoom
            // buttons are created there; the button update then disables both, since no list
            // exists yet.
            rangeSlider.MinValueChanged += OnSliderMinValueChanged;
            rangeSlider.MaxValueChanged += OnSliderMaxValueChanged;
            UpdateZoomButtons();
        }

        void OnSliderMinValueChanged(object sender, EventArgs eventArgs)
        {
            UpdateMinValue();
            UpdateZoomButtons();
        }

        void UpdateMinValue()
        {
            // Truncates the slider's double value to a list index. The returned virtual item may
            // still be loading, which the CurrentMinItem setter handles; without a list the end
            // item becomes null.
            CurrentMinItem = virtualList != null ? virtualList[(int)rangeSlider.MinValue]: null;
        }

        void UpdateMaxValue()
        {
            CurrentMaxItem = virtualList != null ? virtualList[(int)rangeSlider.MaxValue] : null;
        }

        void BuildResultSet()
        {
            // Requires both ends to be present and fetched, so ResultSet keeps its last value
            // while either end is loading; e.g. members [Date].[2001] and [Date].[2005] give
            // "[Date].[2001]:[Date].[2005]".
            if (currentMinItem != null && currentMaxItem != null && currentMinItem.IsFetched && currentMaxItem.IsFetched)
            {
                ResultSet = String.Format("{0}:{1}", CurrentMinItem.Item.MemberData.UniqueName, CurrentMaxItem.Item.MemberData.UniqueName);
            }
        }

        VirtualItem<MemberSliderItem> currentMaxItem;
        internal VirtualItem<MemberSliderItem> CurrentMaxItem
        {
            get { return currentMaxItem; }
            set
            {
                // Detaching from the previous item stops a late fetch of a member that is no
                // longer selected from rebuilding the result.
                if (currentMaxItem != null)
                {
                    currentMaxItem.PropertyChanged -= UpdateResultSet;                    
                }
                currentMaxItem = value;
                // An unfetched item is watched until it changes; a null or already fetched item
                // tries to build at once.
                if (currentMaxItem != null && !currentMaxItem.IsFetched)
                {
                    currentMaxItem.PropertyChanged += UpdateResultSet;
                }
                else
                {
                    BuildResultSet();                
                }
            }
        }

        void UpdateResultSet(object sender, PropertyChangedEventArgs e)
        {
            var vi = (VirtualItem<MemberSliderItem>)sender;
            // One-shot: the handler removes itself on the first notification from an end item, and
            // BuildResultSet's IsFetched check then decides whether a string is produced.
            vi.PropertyChanged -= UpdateResultSet;
            BuildResultSet();
        }

        VirtualItem<MemberSliderItem> currentMinItem;
        internal VirtualItem<MemberSliderItem> CurrentMinItem
        {
            get { return currentMinItem; }
            set
            {
                if (currentMinItem != null)
                {
                    currentMinItem.PropertyChanged -= UpdateResultSet;
                }
                currentMinItem = value;
                if (currentMinItem != null && !currentMinItem.IsFetched)
                {
                    currentMinItem.PropertyChanged += UpdateResultSet;                    
                }
                else
                {                    
                    BuildResultSet();
                }
            }
        }

        void OnSliderMaxValueChanged(object sender, EventArgs e)
        {
            UpdateMaxValue();
            UpdateZoomButtons();
        }

        string MdxQueryCount()
        {
            // Returns the level's member count as a single calculated cell, which the count
            // converter reads; e.g. level [Date].[Month] gives "WITH MEMBER ItemsCount As
            // [Date].[Month].Count SELECT ItemsCount ON 0 FROM ...".
            return String.Format("WITH MEMBER ItemsCount As {0}.Count SELECT ItemsCount ON 0 FROM {1}", LevelUniqueName, OlapHelper.ConvertToQueryStyle(CubeName));
        }

        string MdxQueryPage(int startIndex, int count)
        {
            // Fetches one page by position; e.g. startIndex 2000 and count 1000 yield
            // SUBSET(level.MEMBERS, 2000, 1000), which covers members 2000 to 2999.
            return
                String.Format("SELECT SUBSET({0}.MEMBERS, {1}, {2}) ON 0 FROM {3}", LevelUniqueName, startIndex,
                              count, OlapHelper.ConvertToQueryStyle(CubeName));
        }

        string MdxQueryItems(IEnumerable<int> indices)
        {
            // Fetches scattered members by index through a named set. The doubled braces emit
            // literal braces, so indices 0 and 99 give "SELECT {X.Item(0),X.Item(99)} ON 0".
            return
                String.Format(
                    "WITH SET X AS {0} SELECT {{{1}}} ON 0 FROM {2}",
                    LevelUniqueName, string.Join(",", indices.Select(i => String.Format("X.Item({0})", i))),
                    OlapHelper.ConvertToQueryStyle(CubeName));
        }

        public void Initialize()
        {
            // Call this after the connection, URL, cube and level are set; it rebuilds the fetcher
            // and the list and discards any previous ones.
            UpdateSlider(true);
        }

        void InitCollectionSource()
        {
            // The count query returns a single cell, so its first cell's value is the member
            // count.
            Func<CellSetData, int> countConverter =
                c => Convert.ToInt32(c.Cells[0].Value.Value);
            // Turns the members on axis 0 of a page or item query into slider items, keeping axis
            // order.
            Func<CellSetData, IList<MemberSliderItem>> itemsConverter =
                c => c.Axes[0].Members.Values.Select(CreateMemberSliderItem).ToList();

            // The fetcher combines the three query builders with the two converters; the source
            // collection requests members from it in pages of PageSize.
            fetcher = new MdxCollectionFetcher<MemberSliderItem>(new OlapDataLoader(URL), ConnectionString
                                                                 , MdxQueryCount, MdxQueryItems, MdxQueryPage
                                                                 , countConverter, itemsConverter);
            sourceCollection = new MdxVirtualSourceCollection<MemberSliderItem>(fetcher, PageSize);
        }

        void UpdateSliderImpl(bool rebuildCollectionSource)
        {
            if (rebuildCollectionSource || sourceCollection == null)
            {
                InitCollectionSource();
            }            
            // Unhooking the old list stops its Count notifications from resetting the slider after
            // it has been replaced.
            if (virtualList != null)
            {
                virtualList.PropertyChanged -= VirtualListOnPropertyChanged;
            }
            virtualList = new VirtualListView<MemberSliderItem>(new VirtualList<MemberSliderItem>(sourceCollection, PageSize));            
            virtualList.PropertyChanged += VirtualListOnPropertyChanged;
            // A provisional bound; when the list raises a Count change, OnCountChanged sets the
            // bounds to 0 and Count - 1.
            rangeSlider.Maximum = virtualList.Count;            
        }

        MemberSliderItem CreateMemberSliderItem(MemberData m)
        {
            return new MemberSliderItem(m);
        }

        void VirtualListOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only Count is handled; other property changes on the list are ignored.
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "Count":
                    OnCountChanged();
                    break;
            }
        }

        void OnCountChanged()
        {
            // Resets the bounds and the selection to the whole level, e.g. Count 500 gives range 0
            // to 499 with both thumbs at the ends. It then refreshes the ticks, the end items and
            // the buttons.
            rangeSlider.Minimum = 0;
            rangeSlider.Maximum = virtualList.Count - 1;
            rangeSlider.MinValue = 0;
            rangeSlider.MaxValue = virtualList.Count - 1;
            UpdateTickCollection();
            UpdateMinValue();
            UpdateMaxValue();
            UpdateZoomButtons();
        }

        MdxCollectionFetcher<MemberSliderItem> fetcher;
        void UpdateTickCollection()
        {            
            const int targetCount = 9;
            // Produces nine evenly spaced indices starting at Minimum; e.g. bounds 0 to 899 give
            // tickDelta 99.89 and ticks at 0, 99, 199, ... 799, so the last tick lies below
            // Maximum.
            var tickDelta = (rangeSlider.Maximum - rangeSlider.Minimum) / targetCount;

            // Clears the old ticks at once, so labels from the previous range are not shown while
            // the new members load.
            rangeSlider.TicksCollection = new MemberSliderItem[0];

            // The continuation runs on the synchronization context captured here because it sets a
            // control property, so this must be called on the UI thread; t.Result rethrows if the
            // fetch failed.
            fetcher.FetchItems(Enumerable.Range(0, targetCount).Select(i => (int)(rangeSlider.Minimum + i * tickDelta)))
                .ContinueWith(t => rangeSlider.TicksCollection = t.Result, CancellationToken.None, TaskContinuationOptions.None,
                              TaskScheduler.FromCurrentSynchronizationContext());
        }

        MdxVirtualSourceCollection<MemberSliderItem> sourceCollection;
        VirtualListView<MemberSliderItem> virtualList;
        /// <summary>
        /// Number of members per page, used by both the source collection and the virtual list.
        /// </summary>
        const int PageSize = 1000;

        void OnZoomInButtonClick(object sender, RoutedEventArgs e)
        {
            if (virtualList == null)
            {
                return;
            }
            // Makes the current selection the new bounds, so the slider's full travel then spans
            // only the selected members.
            rangeSlider.Minimum = rangeSlider.MinValue;
            rangeSlider.Maximum = rangeSlider.MaxValue;
            UpdateTickCollection();
            UpdateZoomButtons();
        }

        void OnClearZoomButtonClick(object sender, RoutedEventArgs e)
        {
            if (virtualList == null)
            {
                return;
            }
            // Restores the full bounds of 0 to Count - 1 and leaves the selection unchanged.
            rangeSlider.Minimum = 0;
            rangeSlider.Maximum = virtualList.Count - 1;
            UpdateTickCollection();
            UpdateZoomButtons();
        }
                
        void UpdateSlider(bool rebuildCollectionSource)
        {
            UpdateSliderImpl(rebuildCollectionSource);
        }

        void UpdateZoomButtons()
        {
            // Zoom-in needs a selection that spans at least one step and differs from the bounds
            // at either end by more than 0.01, a tolerance for double values. E.g. bounds 0 to 99
            // with a selection of 10 to 99 enable it, and a selection of 0 to 99 does not.
            zoomInButton.IsEnabled = virtualList != null && rangeSlider.MaxValue - rangeSlider.MinValue >= 1 &&
                                     (Math.Abs(rangeSlider.MinValue - rangeSlider.Minimum) > 0.01 ||
                                      Math.Abs(rangeSlider.MaxValue - rangeSlider.Maximum) >
                                      0.01);
            // Clear-zoom is enabled only while the truncated bounds differ from the full range of
            // 0 to Count - 1.
            clearZoomButton.IsEnabled = virtualList != null && ((int)rangeSlider.Minimum != 0 || (int)rangeSlider.Maximum != virtualList.Count - 1);
        }
    }

    /// <summary>
    /// Slider item that wraps one member. Caption is copied at construction, so a null member
    /// throws here.
    /// </summary>
    public class MemberSliderItem
    {
        public MemberData MemberData { get; private set; }

        public string Caption { get; private set; }

        public MemberSliderItem(MemberData memberData)
        {
            MemberData = memberData;
            Caption = memberData.Caption;            
        }
    }
}
