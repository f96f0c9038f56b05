using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// An area item over a hierarchy's members, which its composite filter can narrow. A filter
    /// glyph and the tooltip show the filter in use. The filter is edited by the owner, asked
    /// through ShowFilter (a double click or the menu), and cancelled here.
    /// </summary>
    public class FilteredItemControl : InfoItemControl
    {
        private readonly Image _filterGlyph = new Image { Source = UriResources.Images.ChangeFilter16, Width = 16, Height = 16, Margin = new Thickness(4, 0, 0, 0) };
        private MenuItem _cancelFilter;

        public FilteredItemControl(Filtered_AreaItemWrapper wrapper, ImageSource icon)
            : base(wrapper, icon)
        {
            FilteredWrapper = wrapper;
            ItemPanel.Children.Add(_filterGlyph);
            Refresh();
        }

        public event EventHandler<ShowFilterEventArgs> ShowFilter;

        public event EventHandler CancelingFilter;

        public event EventHandler CanceledFilter;

        public Filtered_AreaItemWrapper FilteredWrapper { get; private set; }

        /// <summary>
        /// True when a part of the composite filter narrows the members.
        /// </summary>
        private bool IsFiltered
        {
            get
            {
                var filter = FilteredWrapper.CompositeFilter;
                return filter.MembersFilter.IsUsed || filter.Filter.IsUsed || filter.Filters.Count > 0;
            }
        }

        /// <summary>
        /// The filter in words: the chosen members by caption (by unique name while it is not
        /// loaded), each followed by the members taken out of it; a data filter is told as such.
        /// "All" when nothing narrows the members.
        /// </summary>
        public string FilterDescription
        {
            get
            {
                var filter = FilteredWrapper.CompositeFilter;
                var parts = new List<string>();
                if (filter.MembersFilter.IsUsed)
                    parts.AddRange(DescribeMembers(filter.MembersFilter.SelectedInfo));
                if (filter.Filter.IsUsed || filter.Filters.Count > 0)
                    parts.Add(Localization.Filter_Label_HierarchyHasFilter);
                return parts.Count == 0 ? Localization.All : string.Join(", ", parts);
            }
        }

        public string GetHierarchyUniqueName()
        {
            return FilteredWrapper.GetHierarchyUniqueName();
        }

        /// <summary>
        /// False while a chosen member has no caption yet, e.g. in a layout that stored only unique
        /// names; OnShowFilter(false) has the owner load them.
        /// </summary>
        public bool IsCaptionLoaded()
        {
            var membersFilter = FilteredWrapper.CompositeFilter.MembersFilter;
            return !membersFilter.IsUsed || Flatten(membersFilter.SelectedInfo).All(m => !string.IsNullOrEmpty(m.Caption));
        }

        public void OnShowFilter(bool isWindowShow)
        {
            var handler = ShowFilter;
            if (handler != null)
                handler(this, new ShowFilterEventArgs(isWindowShow));
        }

        /// <summary>
        /// Shows the filter now held by FilteredWrapper.
        /// </summary>
        public void Refresh()
        {
            var isFiltered = IsFiltered;
            _filterGlyph.Visibility = isFiltered ? Visibility.Visible : Visibility.Collapsed;
            ToolTip = isFiltered ? Caption + " : " + FilterDescription : Caption;
            if (_cancelFilter != null)
                _cancelFilter.IsEnabled = isFiltered;
        }

        protected override void FillContextMenu(garsaNex.UI.Controls.ContextMenu menu)
        {
            AddMenuItem(menu, Localization.MdxDesigner_ContextMenu_ChangeFilter, UriResources.Images.ChangeFilter16, () => OnShowFilter(true));
            _cancelFilter = AddMenuItem(menu, Localization.MdxDesigner_ContextMenu_CancelFilter, UriResources.Images.CancelFilter16, CancelFilter);
            _cancelFilter.IsEnabled = IsFiltered;
            menu.Items.Add(new MenuItemSeparator());
            base.FillContextMenu(menu);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            OnShowFilter(true);
        }

        private void CancelFilter()
        {
            var canceling = CancelingFilter;
            if (canceling != null)
                canceling(this, EventArgs.Empty);
            FilteredWrapper.CompositeFilter = new Composite_FilterWrapper();
            Refresh();
            var canceled = CanceledFilter;
            if (canceled != null)
                canceled(this, EventArgs.Empty);
        }

        /// <summary>
        /// A node that only includes some of its children stands for them; the others are shown
        /// with the children they exclude, e.g. "2023 (excluding March)".
        /// </summary>
        private static IEnumerable<string> DescribeMembers(IEnumerable<MemberChoiceSettings> nodes)
        {
            foreach (var node in nodes)
            {
                if (node.SelectState == SelectStates.Include)
                {
                    foreach (var text in DescribeMembers(node.Children))
                        yield return text;
                }
                else if (node.SelectState != SelectStates.Excluded)
                {
                    var excluded = node.Children.Where(c => c.SelectState == SelectStates.Excluded).Select(GetName).ToList();
                    yield return excluded.Count == 0
                        ? GetName(node)
                        : string.Format("{0} ({1} {2})", GetName(node), Localization.ActiveFiltersPanel_exclude, string.Join(", ", excluded));
                }
            }
        }

        private static string GetName(MemberChoiceSettings node)
        {
            return string.IsNullOrEmpty(node.Caption) ? node.UniqueName : node.Caption;
        }

        private static IEnumerable<MemberChoiceSettings> Flatten(IEnumerable<MemberChoiceSettings> nodes)
        {
            return nodes.SelectMany(n => new[] { n }.Concat(Flatten(n.Children)));
        }
    }
}
