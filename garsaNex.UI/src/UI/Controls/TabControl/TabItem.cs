using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using garsaNex.Behaviors.SelectableBehavior;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls.TabControl
{
    /// <summary>
    /// A tab of a TabControl: its header shows in the tab strip on the control's side, its content in
    /// the control's content host while it is selected. A click selects it.
    /// </summary>
    public class TabItem : HeaderedContentControl
    {
        private static readonly DependencyPropertyKey ActualTabStripPlacementPropertyKey = DependencyPropertyManager.RegisterReadOnly("ActualTabStripPlacement", typeof(Dock), typeof(TabItem), new PropertyMetadata(Dock.Top));

        public static readonly DependencyProperty ActualTabStripPlacementProperty = ActualTabStripPlacementPropertyKey.DependencyProperty;

        public static readonly DependencyProperty IsSelectedProperty = DependencyPropertyManager.Register("IsSelected", typeof(bool), typeof(TabItem), new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        private TabControl tabControl;

        public TabItem()
        {
            DefaultStyleKey = typeof(TabItem);
        }

        /// <summary>
        /// The side of the tab strip that shows this tab: its TabControl's TabStripPlacement.
        /// </summary>
        public Dock ActualTabStripPlacement
        {
            get { return (Dock)GetValue(ActualTabStripPlacementProperty); }
        }

        /// <summary>
        /// The data item that the TabControl made this tab for; null for a tab given as an item itself.
        /// </summary>
        public object DataItem { get; internal set; }

        /// <summary>
        /// True for a tab that the TabControl made for a data item.
        /// </summary>
        public bool IsGenerated { get; internal set; }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The TabControl's scope that holds its one selected tab.
        /// </summary>
        public SelectionScope<TabItem> SelectionScope { get; internal set; }

        public TabControl TabControl
        {
            get { return tabControl; }
            internal set
            {
                tabControl = value;
                UpdateActualTabStripPlacement();
            }
        }

        internal void UpdateActualTabStripPlacement()
        {
            SetValue(ActualTabStripPlacementPropertyKey, tabControl != null ? tabControl.TabStripPlacement : Dock.Top);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            IsSelected = true;
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = (TabItem)d;
            var scope = tabItem.SelectionScope;
            if (scope != null)
            {
                // The scope follows: a selected tab becomes its selected object, and the selected
                // object leaves it when unselected.
                if (tabItem.IsSelected)
                    scope.SelectedObject = tabItem;
                else if (scope.SelectedObject == tabItem)
                    scope.SelectedObject = null;
            }
            VisualStateManager.GoToState(tabItem, tabItem.IsSelected ? "Selected" : "Unselected", true);
        }
    }
}
