using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Sort
{
    /// <summary>
    /// Edits a sort of an axis by value: its direction and the tuple (one member for each hierarchy)
    /// whose values order the axis. A row in edit shows the buttons that ask to change or to delete
    /// its member; the owner does either, through RootDataGrid's selected row. Refresh shows List
    /// after a change of the list.
    /// </summary>
    public partial class SortByTupleDetailsControl : UserControl
    {
        private readonly List<TupleItem> _list = new List<TupleItem>();

        public SortByTupleDetailsControl()
        {
            InitializeComponent();
            SortTypeComboBox.ItemsSource = new[] { SortTypes.Asc, SortTypes.Desc, SortTypes.None };
            SortTypeComboBox.SelectedItem = SortTypes.None;
            RootDataGrid.ItemsSource = _list;
        }

        public event EventHandler<CustomEventArgs<TupleItem>> ChangeMemberButtonClick;

        public event EventHandler<CustomEventArgs<TupleItem>> DeleteMemberButtonClick;

        public List<TupleItem> List
        {
            get { return _list; }
        }

        public SortTypes SortType
        {
            get { return (SortTypes)SortTypeComboBox.SelectedItem; }
            set { SortTypeComboBox.SelectedItem = value; }
        }

        /// <summary>
        /// Drops an edit in progress and shows the items as they are now.
        /// </summary>
        public void Refresh()
        {
            RootDataGrid.CancelEdit();
            RootDataGrid.Items.Refresh();
        }

        private void RootDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = ((TupleItem)e.Row.Item).IsReadOnly;
        }

        private void ChangeMemberButton_Click(object sender, RoutedEventArgs e)
        {
            Raise(ChangeMemberButtonClick, sender);
        }

        /// <summary>
        /// The owner clears the member; the row then leaves its edit to show it.
        /// </summary>
        private void DeleteMemberButton_Click(object sender, RoutedEventArgs e)
        {
            Raise(DeleteMemberButtonClick, sender);
            RootDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void Raise(EventHandler<CustomEventArgs<TupleItem>> handler, object button)
        {
            if (handler != null)
            {
                handler(this, new CustomEventArgs<TupleItem>((TupleItem)((FrameworkElement)button).DataContext));
            }
        }
    }
}
