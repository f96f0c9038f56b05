using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Service;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.MdxDesigner.Filters
{
    /// <summary>
    /// Editor of an area item's composite filter, on three tabs: the member choice, the data filter
    /// (none, or one top, value or label filter) and the per-level filters. The last two show only with
    /// UseFilterControl. Set the ChoiceControl's connection, cube and hierarchy, then call Initialize;
    /// CompositeFilter gives what the editor shows as a new wrapper.
    /// </summary>
    public class FilterBuilderControl : UserControl, IDisposable
    {
        private readonly TabControl _tabs = new TabControl();
        private readonly TabItem _filterTab;
        private readonly TabItem _levelFiltersTab;
        private readonly ComboBox _filterKind = new ComboBox { HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 120, Margin = new Thickness(0, 0, 0, 6) };
        private readonly ContentControl _filterEditor = new ContentControl();
        private readonly TopFilterControl _topFilter = new TopFilterControl();
        private readonly ValueFilterControl _valueFilter = new ValueFilterControl();
        private readonly LabelFilterControl _labelFilter = new LabelFilterControl();
        private readonly LevelFilterBuilderControl _levelFilters = new LevelFilterBuilderControl();
        /// <summary>
        /// The filter last shown: what the editor keeps of it where it shows nothing.
        /// </summary>
        private Composite_FilterWrapper _filter = new Composite_FilterWrapper();

        public FilterBuilderControl()
        {
            ChoiceControl = new MemberChoiceControl();

            // The entries stand for no filter and then for FilterFamilyTypes in their order.
            _filterKind.ItemsSource = new[] { "No filter", "Top filter", "Value filter", "Label filter" };
            _filterKind.SelectionChanged += (sender, e) =>
                _filterEditor.Content = new UIElement[] { null, _topFilter, _valueFilter, _labelFilter }[Math.Max(0, _filterKind.SelectedIndex)];
            var filterPanel = new StackPanel { Margin = new Thickness(6) };
            filterPanel.Children.Add(_filterKind);
            filterPanel.Children.Add(_filterEditor);

            _tabs.Items.Add(new TabItem { Header = "Members", Content = ChoiceControl });
            _filterTab = new TabItem { Header = "Filter", Content = filterPanel };
            _levelFiltersTab = new TabItem { Header = "Level filters", Content = _levelFilters };
            _tabs.Items.Add(_filterTab);
            _tabs.Items.Add(_levelFiltersTab);
            _tabs.SelectedIndex = 0;
            Content = _tabs;
            InitFilter(null, null);
        }

        public CubeDefInfo CubeInfo { get; set; }

        /// <summary>
        /// The member choice of the filter's hierarchy; without a data loader of its own it loads
        /// through the OLAP service.
        /// </summary>
        public MemberChoiceControl ChoiceControl { get; private set; }

        /// <summary>
        /// True once Initialize has loaded the member choice. Initialize loads it only while this is
        /// false, so a choice the user made survives until the filter's members change elsewhere and
        /// this is reset.
        /// </summary>
        public bool MemberChoiceIsInitialized { get; set; }

        /// <summary>
        /// Whether the data and level filters can be edited; without them only members are chosen
        /// and the filter's own conditions are kept.
        /// </summary>
        public bool UseFilterControl
        {
            get { return _filterTab.Visibility == Visibility.Visible; }
            set
            {
                _filterTab.Visibility = _levelFiltersTab.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                if (!value)
                {
                    _tabs.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// A new wrapper of what the editor shows. While the member choice has not loaded, the
        /// members of the filter last shown stand; without UseFilterControl, its data and level
        /// filters. Level rows with no filter are left out, as they would hide the data filter from
        /// the query builder.
        /// </summary>
        public Composite_FilterWrapper CompositeFilter
        {
            get
            {
                var result = new Composite_FilterWrapper();
                if (MemberChoiceIsInitialized && !ChoiceControl.IsBusy)
                {
                    result.MembersFilter.IsUsed = ChoiceControl.IsReadyToSelection;
                    result.MembersFilter.FilterSet = ChoiceControl.SelectedSet;
                    result.MembersFilter.SelectedInfo = ChoiceControl.SelectedInfo;
                }
                else
                {
                    result.MembersFilter = _filter.MembersFilter ?? result.MembersFilter;
                }

                var levelFilters = UseFilterControl ? _levelFilters.BuildFilter() : null;
                result.Filters = levelFilters == null ? _filter.Filters ?? result.Filters : levelFilters.Where(l => l.Filters.Count > 0).ToList();
                if (UseFilterControl)
                {
                    result.Filter.IsUsed = _filterKind.SelectedIndex > 0;
                    result.Filter.CurrentFilter = (FilterFamilyTypes)Math.Max(0, _filterKind.SelectedIndex - 1);
                    result.Filter.TopFilter = _topFilter.Filter;
                    result.Filter.ValueFilter = _valueFilter.Filter;
                    result.Filter.LabelFilter = _labelFilter.Filter;
                }
                else
                {
                    result.Filter = _filter.Filter ?? result.Filter;
                }

                result.IsUsed = result.MembersFilter.IsUsed || result.Filter.IsUsed || result.Filters.Count > 0;
                return result;
            }
        }

        /// <summary>
        /// Sets the cube whose measures and levels the filters offer and shows the data and level
        /// filters of filter (null: an empty filter), leaving the member choice as it is.
        /// </summary>
        public void InitFilter(CubeDefInfo cubeInfo, Composite_FilterWrapper filter)
        {
            CubeInfo = cubeInfo;
            _filter = filter ?? new Composite_FilterWrapper();
            var dataFilter = _filter.Filter ?? new Filter_FilterWrapper();
            _topFilter.Initialize(cubeInfo, dataFilter.TopFilter);
            _valueFilter.Initialize(cubeInfo, dataFilter.ValueFilter);
            _labelFilter.Initialize(dataFilter.LabelFilter);
            _filterKind.SelectedIndex = dataFilter.IsUsed ? (int)dataFilter.CurrentFilter + 1 : 0;

            _levelFilters.HierarchyUniqueName = ChoiceControl.HierarchyUniqueName;
            _levelFilters.LevelUniqueName = ChoiceControl.StartLevelUniqueName;
            _levelFilters.InitFilter(cubeInfo);
            _levelFilters.Initialize(_filter.Filters);
        }

        /// <summary>
        /// Shows filter (null: an empty filter) with CubeInfo, and loads the member choice with the
        /// filter's members unless MemberChoiceIsInitialized.
        /// </summary>
        public void Initialize(Composite_FilterWrapper filter)
        {
            InitFilter(CubeInfo, filter);
            if (MemberChoiceIsInitialized)
            {
                return;
            }

            if (ChoiceControl.OlapDataLoader == null)
            {
                ChoiceControl.OlapDataLoader = new OlapDataLoader();
            }
            var members = _filter.MembersFilter;
            ChoiceControl.InitializeAndSelect(members != null && members.IsUsed ? members.FilterSet : null);
            MemberChoiceIsInitialized = true;
        }

        /// <summary>
        /// Releases the member choice and empties the editor.
        /// </summary>
        public void Dispose()
        {
            ChoiceControl.Dispose();
            _tabs.Items.Clear();
            Content = null;
        }
    }
}
