/*
 * Provides a range slider for picking a contiguous span of members from one level of an OLAP cube,
 * and publishes that span as a "first:last" string of member unique names. Members load lazily:
 * Initialize builds a fetcher from three MDX query builders (total count, one page, chosen
 * indices), wraps it in a paged virtual source, and then wraps that in a virtual list. When the
 * list's Count changes, the slider bounds, thumbs and tick labels reset. Each thumb position maps
 * to a virtual item, and once both end items are fetched, ResultSet is rebuilt and
 * ResultSetChanged fires. Value changes made during a drag are ignored and handled once when the
 * drag completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.DataVirtualization;
using Lanvafen.AgOlap.Service;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Providers;
using System.Threading;
using System.Threading.Tasks;

using garsaNex.UI.Controls;
using garsaNex.XamlCore;
using System.Windows.Data;

using MenuItem = garsaNex.UI.Controls.MenuItem;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Error;


namespace Lanvafen.AgOlap.Controls
{
	public partial class MemberSliderControl : UserControl
	{
		/// <summary>
		/// Raised from the ResultSet setter, and only when the range string actually differs from
		/// the previous one.
		/// </summary>
		public event EventHandler ResultSetChanged;

		public static readonly DependencyProperty ShowTickBarProperty = DPM.Register<bool, MemberSliderControl>("ShowTickBar");

		/// <summary>
		/// Bound two-way to the tick-bar check item in the context menu, so changing either one
		/// updates the other.
		/// </summary>
		public bool ShowTickBar
		{
			get { return (bool)GetValue(ShowTickBarProperty); }
			set { SetValue(ShowTickBarProperty, value); }
		}

		private readonly MenuItem _zoomClear;
		private readonly MenuItem _zoomIn;

		/// <summary>
		/// Items under the max and min thumbs. Either one may still be loading, in which case the
		/// control listens to its PropertyChanged until the data arrives.
		/// </summary>
		private VirtualItem<MemberSliderItem> _currentMaxItem;
		private VirtualItem<MemberSliderItem> _currentMinItem;
		private MdxCollectionFetcher<MemberSliderItem> _fetcher;
		private IDataLoader _olapDataLoader;
		private string _resultSet;
		private MdxVirtualSourceCollection<MemberSliderItem> _sourceCollection;
		private VirtualListView<MemberSliderItem> _virtualList;
		/// <summary>
		/// Holds the cube, subcube, hierarchy and level names that the public properties below read
		/// and write.
		/// </summary>
		private readonly QueryProvider _dataManager = new QueryProvider();
		/// <summary>
		/// Thumb values captured when a drag starts and compared when it ends, to decide which ends
		/// need resolving again.
		/// </summary>
		private double _minCache;
		private double _maxCache;

		/// <summary>
		/// Used as the page size for both the virtual source collection and the virtual list.
		/// </summary>
		private static int DefaultPageSize = 1000;

		public MemberSliderControl()
		{
			Connection = String.Empty;

			InitializeComponent();

			rangeSlider.MinValueChanged += OnSliderMinValueChanged;
			rangeSlider.MaxValueChanged += OnSliderMaxValueChanged;
			rangeSlider.DragStarted += RangeSliderOnDragStarted;
			rangeSlider.DragCompleted += RangeSliderOnDragCompleted;

			var cm = new garsaNex.UI.Controls.ContextMenu();

			_zoomIn = new MenuItem { Header = Localization.ContextMenuItem_ZoomIn };
			_zoomIn.Click += OnZoomInClick;
			cm.Items.Add(_zoomIn);

			_zoomClear = new MenuItem { Header = Localization.ContextMenuItem_ClearZoom };
			_zoomClear.Click += OnClearZoomClick;
			cm.Items.Add(_zoomClear);

			var toggle = new CheckBoxMenuItem { Header = Localization.ContextMenuItem_ShowTickBar };
			toggle.SetBinding(ToggleMenuItem.IsCheckedProperty, new Binding { Path = new PropertyPath(ShowTickBarProperty), Source = this, Mode = BindingMode.TwoWay });
			cm.Items.Add(toggle);

			ContextMenuService.SetContextMenu(this, cm);

			// No virtual list exists yet, so both zoom items start disabled.
			UpdateZoomButtons();
		}

		private void RangeSliderOnDragCompleted(object sender, EventArgs eventArgs)
		{
			// The value-changed handlers return early while dragging, so this is where the final
			// thumb positions become items. Only an end whose value differs exactly from its
			// snapshot is resolved again.
			bool changed = false;
			if (!_minCache.Equals(rangeSlider.MinValue))
			{
				UpdateMinValue();
				changed = true;
			}

			if (!_maxCache.Equals(rangeSlider.MaxValue))
			{
				UpdateMaxValue();
				changed = true;
			}
			if (changed)
			{
				UpdateZoomButtons();
			}
		}

		private void RangeSliderOnDragStarted(object sender, EventArgs eventArgs)
		{
			_minCache = rangeSlider.MinValue;
			_maxCache = rangeSlider.MaxValue;
		}

		/// <summary>
		/// Read only when the fetcher is built, so a later change takes effect only after
		/// Initialize runs again.
		/// </summary>
		public string Connection { get; set; }

		public string CubeName
		{
			get { return _dataManager.Cube; }
			set { _dataManager.Cube = value; }
		}

		public string SubCube
		{
			get { return _dataManager.SubCube; }
			set { _dataManager.SubCube = value; }
		}

		public string HierarchyUniqueName
		{
			get { return _dataManager.HierarchyUniqueName; }
			set { _dataManager.HierarchyUniqueName = value; }
		}

		public string LevelUniqueName
		{
			get { return _dataManager.LevelUniqueName; }
			set { _dataManager.LevelUniqueName = value; }
		}

		public string ResultSet
		{
			get { return _resultSet; }

			private set
			{
				// Setting the same range again does not raise ResultSetChanged.
				if (_resultSet == value)
				{
					return;
				}

				_resultSet = value;
				OnResultSetChanged();
			}
		}

        public IDataLoader OlapDataLoader
        {
            get 
            {
                // A default loader is created on first read. Assign a different one before
                // Initialize, because the fetcher keeps the loader it receives.
                if (_olapDataLoader == null)
                    _olapDataLoader = new OlapDataLoader();

                return _olapDataLoader;
            }
            set
            {
                _olapDataLoader = value;
            }
        }

		/// <summary>
		/// Detaches from the previous item first. If the new item is still loading, the setter
		/// waits for its PropertyChanged; if it is already fetched or null, the range is rebuilt at
		/// once. When the item is null, BuildResultSet does nothing and ResultSet keeps its last
		/// value.
		/// </summary>
		internal VirtualItem<MemberSliderItem> CurrentMaxItem
		{
			get { return _currentMaxItem; }
			set
			{
				if (_currentMaxItem != null)
				{
					_currentMaxItem.PropertyChanged -= UpdateResultSet;
				}

				_currentMaxItem = value;
				
				if (_currentMaxItem != null && !_currentMaxItem.IsFetched)
				{
					_currentMaxItem.PropertyChanged += UpdateResultSet;
				}
				else
				{
					BuildResultSet();
				}
			}
		}

		/// <summary>
		/// Follows the same wait-or-rebuild pattern as CurrentMaxItem, for the lower thumb.
		/// </summary>
		internal VirtualItem<MemberSliderItem> CurrentMinItem
		{
			get { return _currentMinItem; }
			set
			{
				if (_currentMinItem != null)
				{
					_currentMinItem.PropertyChanged -= UpdateResultSet;
				}

				_currentMinItem = value;
				if (_currentMinItem != null && !_currentMinItem.IsFetched)
				{
					_currentMinItem.PropertyChanged += UpdateResultSet;
				}
				else
				{
					BuildResultSet();
				}
			}
		}

		protected virtual void OnResultSetChanged()
		{
			if (ResultSetChanged != null)
			{
				ResultSetChanged(this, EventArgs.Empty);
			}
		}

		private void OnSliderMinValueChanged(object sender, EventArgs eventArgs)
		{
			// Intermediate drag values are skipped; RangeSliderOnDragCompleted resolves the final
			// one.
			if (rangeSlider.IsDragging)
			{
				return;
			}

			UpdateMinValue();
			UpdateZoomButtons();
		}

		private void UpdateMinValue()
		{
			// The slider value is truncated to an int index, so a value of 12.7 selects item 12.
			// Without a list, the item is cleared.
			CurrentMinItem = _virtualList != null ? _virtualList[(int)rangeSlider.MinValue] : null;
		}

		private void UpdateMaxValue()
		{
			CurrentMaxItem = _virtualList != null ? _virtualList[(int)rangeSlider.MaxValue] : null;
		}

		private void BuildResultSet()
		{
			// Both ends must exist and be fetched. Otherwise nothing changes, and a pending item's
			// PropertyChanged calls back here later.
			if (_currentMinItem != null && _currentMaxItem != null && _currentMinItem.IsFetched && _currentMaxItem.IsFetched)
			{
				// For member unique names A and B this gives "A:B", the MDX range form.
				ResultSet = String.Format("{0}:{1}", CurrentMinItem.Item.MemberData.UniqueName, CurrentMaxItem.Item.MemberData.UniqueName);
			}
		}

		private void UpdateResultSet(object sender, PropertyChangedEventArgs e)
		{
			// Detaches itself on the item's first notification, whatever the property, so it runs
			// at most once per item, then tries the rebuild.
			var item = (VirtualItem<MemberSliderItem>)sender;
			item.PropertyChanged -= UpdateResultSet;
			BuildResultSet();
		}

		private void OnSliderMaxValueChanged(object sender, EventArgs e)
		{
			if (rangeSlider.IsDragging)
			{
				return;
			}

			UpdateMaxValue();
			UpdateZoomButtons();
		}

        private string MdxQueryCount()
        {
            // For level L and cube C, this produces a calculated member ItemsCount holding L.Count
            // on axis 0; getTotalCount reads it from the first cell.
            return String.Format("WITH MEMBER ItemsCount As {0}.Count SELECT ItemsCount ON 0 FROM {1}", LevelUniqueName, OlapHelper.ConvertToQueryStyle(CubeName));
        }
            

            
        private string MdxQueryPage(int startIndex, int count)
        {
            // SUBSET is zero-based, so start 1000 with count 1000 returns members 1000 through
            // 1999 of the level.
            return String.Format("SELECT SUBSET({0}.MEMBERS, {1}, {2}) ON 0 FROM {3}", LevelUniqueName, startIndex, count, OlapHelper.ConvertToQueryStyle(CubeName));
        }
            

            
        private string MdxQueryItems(IEnumerable<int> indices)
        {
            // The doubled braces yield literal braces, so indices 0 and 5 give "WITH SET X AS L
            // SELECT {X.Item(0),X.Item(5)} ON 0 FROM C". Tick labels are fetched this way.
            return String.Format("WITH SET X AS {0} SELECT {{{1}}} ON 0 FROM {2}", LevelUniqueName, String.Join(",", indices.Select(i => String.Format("X.Item({0})", i))), OlapHelper.ConvertToQueryStyle(CubeName));
        }

		public void Initialize()
		{
			// Always rebuilds the source, so Connection and OlapDataLoader are read again.
			UpdateSlider(true);
		}

		private void InitCollectionSource()
		{
			Func<CellSetData, int> getTotalCount = (CellSetData c) =>
			{
                // The count query returns a single cell, whose value is the member total.
                return Convert.ToInt32(c.Cells[0].Value.Value);
			};
			// Each member on axis 0 becomes a MemberSliderItem, in axis order.
			Func<CellSetData, IList<MemberSliderItem>> extractMembers = (CellSetData c) =>
				c.Axes[0].Members.Values.Select(CreateMemberSliderItem).ToList();

			_fetcher = new MdxCollectionFetcher<MemberSliderItem>(OlapDataLoader, Connection, MdxQueryCount, MdxQueryItems, MdxQueryPage, getTotalCount, extractMembers);
			_sourceCollection = new MdxVirtualSourceCollection<MemberSliderItem>(_fetcher, DefaultPageSize);
		}

		private void UpdateSliderImpl(bool rebuildCollectionSource)
		{
			if (rebuildCollectionSource || _sourceCollection == null)
			{
				InitCollectionSource();
			}

			if (_virtualList != null)
			{
				_virtualList.PropertyChanged -= VirtualListOnPropertyChanged;
			}

			// A new list is created on every call, even when the source is reused. The old list
			// was unsubscribed above, so its Count changes no longer reset the slider.
			_virtualList = new VirtualListView<MemberSliderItem>(new VirtualList<MemberSliderItem>(_sourceCollection, DefaultPageSize));
			_virtualList.PropertyChanged += VirtualListOnPropertyChanged;
			// This is a provisional maximum; OnCountChanged later sets it to Count − 1.
			rangeSlider.Maximum = _virtualList.Count;
		}

		private MemberSliderItem CreateMemberSliderItem(MemberData m)
		{
			return new MemberSliderItem(m);
		}

		private void VirtualListOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			switch (propertyChangedEventArgs.PropertyName)
			{
				// Only Count matters here; other property changes are ignored.
				case "Count":
					OnCountChanged();
					break;
			}
		}
		private void OnCountChanged()
		{
			// Resets zoom and selection to the whole level. For example, Count 250 sets both
			// bounds and both thumbs to 0 and 249, then refreshes the ticks and both end items.
			rangeSlider.Minimum = 0;
			rangeSlider.Maximum = _virtualList.Count - 1;
			rangeSlider.MinValue = 0;
			rangeSlider.MaxValue = _virtualList.Count - 1;
			UpdateTickCollection();
			UpdateMinValue();
			UpdateMaxValue();
			UpdateZoomButtons();

		}

		private void UpdateTickCollection()
		{
			const int tickCount = 9;
			// Ten evenly spaced indices, truncated. With bounds 0 and 249 the step is about 27.67,
			// giving 0, 27, 55, 83, 110, 138, 166, 193, 221, 249.
			var tickDelta = (rangeSlider.Maximum - rangeSlider.Minimum) / tickCount;
			// Old labels are cleared so they don't show while the new ones load.
			rangeSlider.TicksCollection = new MemberSliderItem[0];
			var indices = Enumerable.Range(0, tickCount + 1).Select(i => (int)(rangeSlider.Minimum + i * tickDelta)).ToList();
			// The continuation runs on the captured UI synchronization context, so TicksCollection
			// is set on the UI thread.
			_fetcher.FetchItems(indices).ContinueWith(t => rangeSlider.TicksCollection = t.Result, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

		}

		private void UpdateSlider(bool rebuildCollectionSource)
		{
			UpdateSliderImpl(rebuildCollectionSource);
		}

		private void OnZoomInClick(object sender, RoutedEventArgs e)
		{
			if (_virtualList == null)
			{
				return;
			}

			// Narrows the bounds to the current selection; the thumbs keep their values.
			rangeSlider.Minimum = rangeSlider.MinValue;
			rangeSlider.Maximum = rangeSlider.MaxValue;
			UpdateTickCollection();
			
			UpdateZoomButtons();
		}

		private void OnClearZoomClick(object sender, RoutedEventArgs e)
		{
			if (_virtualList == null)
			{
				return;
			}

			// Restores the full 0 to Count − 1 bounds without moving the thumbs.
			rangeSlider.Minimum = 0;
			rangeSlider.Maximum = _virtualList.Count - 1;
			UpdateTickCollection();
			
			UpdateZoomButtons();
		}

		private void UpdateZoomButtons()
		{
			// Zoom in is enabled when the selection spans at least one step and a thumb sits more
			// than 0.01 from its bound, so zooming would narrow the range. Clear zoom is enabled
			// when the truncated bounds differ from 0 and Count − 1.
			_zoomIn.IsEnabled = _virtualList != null && rangeSlider.MaxValue - rangeSlider.MinValue >= 1 && (Math.Abs(rangeSlider.MinValue - rangeSlider.Minimum) > 0.01 || Math.Abs(rangeSlider.MaxValue - rangeSlider.Maximum) > 0.01);
			_zoomClear.IsEnabled = _virtualList != null && ((int)rangeSlider.Minimum != 0 || (int)rangeSlider.Maximum != _virtualList.Count - 1);
		}
	}
}
