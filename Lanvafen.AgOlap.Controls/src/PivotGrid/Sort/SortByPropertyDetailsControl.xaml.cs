using System.Collections.Generic;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Sort
{
    /// <summary>
    /// Edits the sorts of an axis by property: one row for each hierarchy, with the property whose
    /// value orders its members and the direction. Refresh shows PropertySortItems after a change
    /// of the list.
    /// </summary>
    public partial class SortByPropertyDetailsControl : UserControl
    {
        private readonly List<SortByPropertySettings> _propertySortItems = new List<SortByPropertySettings>();

        public SortByPropertyDetailsControl()
        {
            InitializeComponent();
            SortTypeColumn.ItemsSource = new[] { SortTypes.Asc, SortTypes.Desc, SortTypes.None };
            RootDataGrid.ItemsSource = _propertySortItems;
        }

        public List<SortByPropertySettings> PropertySortItems
        {
            get { return _propertySortItems; }
        }

        /// <summary>
        /// Drops an edit in progress and shows the items as they are now.
        /// </summary>
        public void Refresh()
        {
            RootDataGrid.CancelEdit();
            RootDataGrid.Items.Refresh();
        }
    }
}
