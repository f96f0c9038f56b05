/*
 * Turns the control's Items into TabItem objects, keeps them in a private list, and places each
 * one in one of four strip containers from the template, chosen by the tab's
 * ActualTabStripPlacement. Selection lives in a SelectionScope shared by every tab. Changes from
 * SelectedIndex, SelectedItem, tab removal or the scope all end in
 * SelectionScopeOnSelectedObjectChanged, which syncs both properties, the IsSelected flags and the
 * content host. A BoolSuspender stops the property writes made there from coming back in. Close,
 * create and drag-out only raise query events, so handlers decide what happens.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using garsaNex.Behaviors.DraggableBehavior;
using garsaNex.Behaviors.OrderableBehavior;
using garsaNex.Behaviors.SelectableBehavior;
using garsaNex.Core.Collections;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.UI.Panels;
using garsaNex.XamlCore;
using garsaNex.XamlCore.CommandCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Input;
using garsaNex.XamlCore.PropertyCore;
using StretchDirection = garsaNex.UI.Panels.StretchDirection;

namespace garsaNex.UI.Controls.TabControl
{
	public class TabControl : ItemsControl
	{		
		/// <summary>
		/// Each change rebuilds every strip through OnTabStripPlacementChanged.
		/// </summary>
		public static readonly DependencyProperty TabStripPlacementProperty =
			DependencyPropertyManager.Register(
				"TabStripPlacement", typeof(Dock), typeof(TabControl),
				new PropertyMetadata(Dock.Top, DP.Callback<TabControl>(t => t.OnTabStripPlacementChanged())));

		/// <summary>
		/// The default of -1 means nothing is selected.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty =
			DependencyPropertyManager.Register(
				"SelectedIndex", typeof(int), typeof(TabControl),
				new PropertyMetadata(-1, DP.Callback<TabControl>(t => t.OnSelectedIndexChanged())));

		public static readonly DependencyProperty SelectedItemProperty =
			DependencyPropertyManager.Register(
				"SelectedItem", typeof(object), typeof(TabControl),
				new PropertyMetadata(null, DP.Callback<TabControl>(t => t.OnSelectedItemChanged())));

		public static readonly DependencyProperty CreateButtonVisibilityProperty =
			DependencyPropertyManager.Register(
				"CreateButtonVisibility", typeof(Visibility), typeof(TabControl),
				new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty MenuButtonVisibilityProperty =
			DependencyPropertyManager.Register(
				"MenuButtonVisibility", typeof(MenuButtonVisibility), typeof(TabControl),
				new PropertyMetadata(MenuButtonVisibility.Auto));

		public static readonly DependencyProperty StretchDirectionProperty =
			DependencyPropertyManager.Register(
				"StretchDirection", typeof(StretchDirection), typeof(TabControl),
				new PropertyMetadata(StretchDirection.DownOnly));

		public static readonly DependencyProperty ContentTemplateProperty =
			DependencyPropertyManager.Register(
				"ContentTemplate", typeof(DataTemplate), typeof(TabControl),
				new PropertyMetadata((PropertyChangedCallback) null));

		public static readonly DependencyProperty MenuItemTemplateProperty =
			DependencyPropertyManager.Register(
				"MenuItemTemplate", typeof(DataTemplate), typeof(TabControl),
				new PropertyMetadata((PropertyChangedCallback) null));

		/// <summary>
		/// Margin added around a dragged tab's box. Once the mouse leaves the enlarged box,
		/// QueryDragOutTabItem is raised.
		/// </summary>
		public static readonly DependencyProperty DragOutDistanceProperty =
			DependencyPropertyManager.Register(
				"DragOutDistance", typeof(double), typeof(TabControl),
				new PropertyMetadata(100.0));

		/// <summary>
		/// Every added tab shares this scope. Its callback is the one place where selection state
		/// is synced.
		/// </summary>
		private readonly SelectionScope<TabItem> _selectionScope;

		/// <summary>
		/// Set while a selection sync runs. The SelectedIndex, SelectedItem and scope callbacks
		/// then ignore the writes made by that sync.
		/// </summary>
		private readonly BoolSuspender _selectionChangedSuspender = new BoolSuspender();
		/// <summary>
		/// Set while all strips are rebuilt at once, so the per-tab placement handler does not move
		/// tabs a second time.
		/// </summary>
		private readonly BoolSuspender _tabItemStripPlacementChangedSuspender = new BoolSuspender();
		/// <summary>
		/// Tabs in the order they were added. SelectedIndex indexes this list, not Items.
		/// </summary>
		private readonly List<TabItem> _tabItems = new List<TabItem>();

		/// <summary>
		/// When false, selection falls back to the first tab instead of staying empty, as long as
		/// any tab exists.
		/// </summary>
		protected bool IsSelectionNullAllowed;

		/// <summary>
		/// These stay null when the template lacks the matching part. The Monads.Do calls then skip
		/// them.
		/// </summary>
		private TabItemContainer _bottomTabContainer;
		private ContentPresenter _contentHost;
		private TabItemContainer _leftTabContainer;
		private TabItemContainer _rightTabContainer;
		private TabItemContainer _topTabContainer;

		public TabControl()
		{
			_selectionScope = new SelectionScope<TabItem>(SelectionScopeOnSelectedObjectChanged);

			DefaultStyleKey = typeof (TabControl);

			// The command parameter is cast to TabItem, so it must be the tab itself, not its data
			// item.
			CloseTabItemCommand = new RelayCommand(p => OnQueryCloseTabItem((TabItem) p), p => OnQueryCanCloseTabItem((TabItem) p));
			CreateTabItemCommand = new RelayCommand(OnQueryCreateTabItem, OnQueryCanCreateTabItem);
		}

		public ICommand CloseTabItemCommand { get; private set; }

		public DataTemplate ContentTemplate
		{
			get { return (DataTemplate) GetValue(ContentTemplateProperty); }
			set { SetValue(ContentTemplateProperty, value); }
		}

		public Visibility CreateButtonVisibility
		{
			get { return (Visibility) GetValue(CreateButtonVisibilityProperty); }
			set { SetValue(CreateButtonVisibilityProperty, value); }
		}

		public ICommand CreateTabItemCommand { get; private set; }

		public double DragOutDistance
		{
			get { return (double) GetValue(DragOutDistanceProperty); }
			set { SetValue(DragOutDistanceProperty, value); }
		}

		public MenuButtonVisibility MenuButtonVisibility
		{
			get { return (MenuButtonVisibility) GetValue(MenuButtonVisibilityProperty); }
			set { SetValue(MenuButtonVisibilityProperty, value); }
		}

		public DataTemplate MenuItemTemplate
		{
			get { return (DataTemplate) GetValue(MenuItemTemplateProperty); }
			set { SetValue(MenuItemTemplateProperty, value); }
		}

		public object SelectedContent
		{
			get
			{
				return
					Monads.Return(Monads.DirectCast<TabItem>(SelectedItem), t => t.Content, null);
			}
		}

		public int SelectedIndex
		{
			get { return (int) GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public StretchDirection StretchDirection
		{
			get { return (StretchDirection) GetValue(StretchDirectionProperty); }
			set { SetValue(StretchDirectionProperty, value); }
		}

		public Dock TabStripPlacement
		{
			get { return (Dock) GetValue(TabStripPlacementProperty); }
			set { SetValue(TabStripPlacementProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The list is copied and the index captured first, because removing tabs changes both
			// _tabItems and the selection.
			var tabItems = _tabItems.ToList();
			var selectedIndex = SelectedIndex;

			// The clean flag is false, so generated tabs keep their content and data item while
			// they move to the new containers.
			foreach(var tabItem in tabItems)
				RemoveTabItem(tabItem, false);

			_leftTabContainer = (TabItemContainer) GetTemplateChild("PART_LeftTabContainer");
			_topTabContainer = (TabItemContainer) GetTemplateChild("PART_TopTabContainer");
			_rightTabContainer = (TabItemContainer) GetTemplateChild("PART_RightTabContainer");
			_bottomTabContainer = (TabItemContainer) GetTemplateChild("PART_BottomTabContainer");

			foreach (var t in new[] {_leftTabContainer, _topTabContainer, _rightTabContainer, _bottomTabContainer})
				Monads.Do(t, t1 => t1.TabControl = this);

			_contentHost = (ContentPresenter)GetTemplateChild("PART_ContentHost");

			foreach (var tabItem in tabItems)
				AddTabItem(tabItem);
			
			// Restores the selection that the removals above changed.
			SelectedIndex = selectedIndex;

			UpdateOrder();
			UpdateSelectedContent();
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Items that are already TabItem are used directly, and others get a generated
					// tab. Null results are skipped.
					e.NewItems.Cast<object>().Select(GetTabItem).SkipNull().ApplyForEach(AddTabItem).ExecuteQuery();
					break;
				case NotifyCollectionChangedAction.Remove:
					// A removed data item is matched to its tab through FindTabItem. The clean
					// flag is true, so generated tabs are reset.
					e.OldItems.Cast<object>().Select(FindTabItem).SkipNull().ApplyForEach(t => RemoveTabItem(t, true)).ExecuteQuery();
					break;
				case NotifyCollectionChangedAction.Replace:
					e.OldItems.Cast<object>().Select(FindTabItem).SkipNull().ApplyForEach(t => RemoveTabItem(t, true)).ExecuteQuery();
					e.NewItems.Cast<object>().Select(GetTabItem).SkipNull().ApplyForEach(AddTabItem).ExecuteQuery();
					break;
				case NotifyCollectionChangedAction.Reset:
					// A copy is needed because RemoveTabItem changes _tabItems during the loop.
					// Tabs are then rebuilt from the current Items.
					var tabItems = _tabItems.ToList();
					tabItems.ApplyForEach(t => RemoveTabItem(t, true)).ExecuteQuery();
					Items.Cast<object>().Select(GetTabItem).SkipNull().ApplyForEach(AddTabItem).ExecuteQuery();
					break;
				// Move keeps the same tabs: none is added or removed, and the strips keep their order.
				case NotifyCollectionChangedAction.Move:
					break;
				default:
					// Any other action is not handled and throws.
					throw new ArgumentOutOfRangeException();
			}

			// Order indexes are refreshed after every handled change, so new tabs get a number.
			UpdateOrder();
		}

		protected virtual bool OnQueryCanCloseTabItem(TabItem tabItem)
		{
			// Closing starts allowed, and a handler vetoes it by setting CanClose to false. All
			// handlers share one args object, so the last assignment wins.
			var e = new CanCloseTabItemEventArgs(tabItem) {CanClose = true};

			var h = QueryCanCloseTabItem;
			if (h != null)
				h(this, e);

			return e.CanClose;
		}

		protected virtual bool OnQueryCanCreateTabItem()
		{
			// Works like the close check: creation is allowed unless a handler sets CanCreate to
			// false.
			var e = new CanCreateTabItemEventArgs {CanCreate = true};

			var h = QueryCanCreateTabItem;
			if (h != null)
				h(this, e);

			return e.CanCreate;
		}

		protected virtual void OnQueryCloseTabItem(TabItem tabItem)
		{
			var h = QueryCloseTabItem;
			if (h != null)
				h(this, new TabItemEventArgs(tabItem));
		}

		protected virtual void OnQueryCreateTabItem()
		{
			var h = QueryCreateTabItem;
			if (h != null)
				h(this, EventArgs.Empty);
		}

		protected virtual void OnSelectionChanged()
		{
			var h = SelectionChanged;
			if (h != null)
				h(this, EventArgs.Empty);
		}

		private void AddTabItem(TabItem tabItem)
		{
			_tabItems.Add(tabItem);

			tabItem.SelectionScope = _selectionScope;
			tabItem.TabControl = this;
			// The template is copied once here. Nothing in this class copies it again when
			// ContentTemplate later changes.
			tabItem.ContentTemplate = ContentTemplate;

			DependencyObjectExtension.AddValueChanged(tabItem, "ActualTabStripPlacement", OnTabItemTabStripPlacementChanged);
			DraggableBehavior.AddDragMoveHandler(tabItem, OnDragMove);

			Monads.Do(GetTabHeaderContainer(tabItem.ActualTabStripPlacement), c => c.TabItems.Add(tabItem));

			// The first tab added while nothing is selected becomes selected.
			if (_selectionScope.SelectedObject == null)
				_selectionScope.SelectedObject = tabItem;

			OnTabItemAdded(tabItem);
		}

		private static void CleanTabItem(TabItem tabItem)
		{
			// Only tabs that LoadTemplate generated are reset. TabItems supplied directly keep
			// their header and content.
			if (!tabItem.IsGenerated)
				return;

			tabItem.Content = null;
			tabItem.Header = null;

			tabItem.DataContext = null;
			tabItem.DataItem = null;
		}

		private IEnumerable<TabItemContainer> EnumerateTabItemContainers()
		{
			if (_leftTabContainer != null)
				yield return _leftTabContainer;

			if (_topTabContainer != null)
				yield return _topTabContainer;

			if (_rightTabContainer != null)
				yield return _rightTabContainer;

			if (_bottomTabContainer != null)
				yield return _bottomTabContainer;
		}

		private TabItem FindTabItem(object item)
		{
			// A TabItem is returned as is. For any other object, the tab whose DataItem is that
			// same reference is found, or null.
			return Monads.As<TabItem>(item) ??
			       _tabItems.FirstOrDefault(t => t.DataItem == item);
		}

		private TabItemContainer GetTabHeaderContainer(Dock dockSide)
		{
			switch (dockSide)
			{
				case Dock.Left:
					return _leftTabContainer;
				case Dock.Top:
					return _topTabContainer;
				case Dock.Right:
					return _rightTabContainer;
				case Dock.Bottom:
					return _bottomTabContainer;
				default:
					return null;
			}
		}

		private TabItem GetTabItem(object item)
		{
			return
				(item as TabItem) ??
					LoadTemplate(item);
		}

		private TabItem LoadTemplate(object item)
		{
			// With an ItemTemplate, its loaded root is used as the tab if it is a TabItem.
			// Otherwise the root becomes the Header and the data item the Content. Without a
			// template, the data item serves as both Header and Content.
			var content = ItemTemplate != null ? ItemTemplate.LoadContent() : item;
			var tabItem = (content as TabItem) ?? new TabItem { Header = content, Content = item };
			
			tabItem.DataContext = item;
			tabItem.DataItem = item;
			tabItem.IsGenerated = true;
			
			return tabItem;
		}

		private void OnDragMove(object sender, DragMoveRoutedEventArgs e)
		{
			var tabItem = (TabItem) sender;
			var distance = DragOutDistance;

			// The tab's host-relative box is grown by DragOutDistance on both axes. Every drag
			// move outside it raises the drag-out query again, not just the first one.
			if (!garsaNex.XamlCore.Common.Inflate(UIHelper.GetHostRelativeBox(tabItem), distance, distance).Contains(xmMouse.HostPoint))
				OnDragOutTabItem(tabItem);
		}

		private void OnDragOutTabItem(TabItem tabItem)
		{
			var h = QueryDragOutTabItem;
			if (h != null)
				h(this, new TabItemEventArgs(tabItem));
		}

		private void OnSelectedIndexChanged()
		{
			if (_selectionChangedSuspender.IsSuspended)
				return;

			// An index at or past the end always throws. A negative index throws only when tabs
			// exist and null selection is not allowed. With three tabs, 3 throws and -1 throws
			// unless IsSelectionNullAllowed. With no tabs, -1 passes.
			if (SelectedIndex >= _tabItems.Count || (_tabItems.Count > 0 && SelectedIndex < 0 && !IsSelectionNullAllowed))
				throw new IndexOutOfRangeException("SelectedIndex");

			_selectionScope.SelectedObject = SelectedIndex != -1 ? _tabItems[SelectedIndex] : null;
		}

		private void OnSelectedItemChanged()
		{
			if (_selectionChangedSuspender.IsSuspended)
				return;

			// A SelectedItem that matches no tab clears the scope's selection.
			_selectionScope.SelectedObject = SelectedItem != null ? FindTabItem(SelectedItem) : null;
		}

		private void OnTabItemTabStripPlacementChanged(object sender, PropertyChangedEventArgsEx e)
		{
			if (_tabItemStripPlacementChangedSuspender.IsSuspended)
				return;

			var tabItem = (TabItem) sender;

			// Moves a single tab from the strip of its old placement to the strip of its new one.
			Monads.Do(GetTabHeaderContainer((Dock) e.OldValue), c => c.TabItems.Remove(tabItem));
			Monads.Do(GetTabHeaderContainer((Dock) e.NewValue), c => c.TabItems.Add(tabItem));
		}

		private void OnTabStripPlacementChanged()
		{
			using (BoolSuspender.Suspend(_tabItemStripPlacementChangedSuspender))
			{
				// All strips are emptied and refilled in _tabItems order after each tab's
				// placement is recomputed.
				foreach (var tabItemContainer in EnumerateTabItemContainers())
					tabItemContainer.TabItems.Clear();

				foreach (var tabItem in _tabItems)
				{
					tabItem.UpdateActualTabStripPlacement();

					var item = tabItem;
					Monads.Do(GetTabHeaderContainer(tabItem.ActualTabStripPlacement), c => c.TabItems.Add(item));
				}
			}
		}

		protected virtual void OnTabItemAdded(TabItem tabItem) { }

		protected virtual void OnTabItemRemoved(TabItem tabItem)
		{
		}

		private void RemoveTabItem(TabItem tabItem, bool clean)
		{
			// Removal uses the placement that is still current, before the tab is detached from
			// this control.
			Monads.Do(GetTabHeaderContainer(tabItem.ActualTabStripPlacement), c => c.TabItems.Remove(tabItem));

			// Read before the scope is detached, because afterwards the tab's flag no longer
			// reflects this control's selection.
			var isSelected = tabItem.IsSelected;
			
			DraggableBehavior.RemoveDragMoveHandler(tabItem, OnDragMove);
			DependencyObjectExtension.RemoveValueChanged(tabItem, "ActualTabStripPlacement", OnTabItemTabStripPlacementChanged);

			tabItem.SelectionScope = null;
			tabItem.TabControl = null;
			
			_tabItems.Remove(tabItem);

			// Removing the selected tab moves selection to the first remaining tab, or to null if
			// null selection is allowed. Removing the last tab always clears it.
			if (_tabItems.Count == 0)
				_selectionScope.SelectedObject = null;
			else if (isSelected)
				_selectionScope.SelectedObject = IsSelectionNullAllowed ? null : _tabItems.First();

			// OnTabItemRemoved runs before the tab is cleaned, so an override still sees its
			// content.
			OnTabItemRemoved(tabItem);

			if (clean)
				CleanTabItem(tabItem);
		}

		private void SelectionScopeOnSelectedObjectChanged(TabItem previous, TabItem current)
		{
			// A nested change raised from inside the sync below is ignored.
			if (_selectionChangedSuspender.IsSuspended)
				return;

			using (BoolSuspender.Suspend(_selectionChangedSuspender))
			{
				var currentTabItem = _selectionScope.SelectedObject;

				// The first tab is forced into the scope. current is updated as well, so the
				// IsSelected flag follows the forced tab and not the null that was requested.
				if (currentTabItem == null && !IsSelectionNullAllowed)
					currentTabItem = current = (_selectionScope.SelectedObject = _tabItems.FirstOrDefault());

				SelectedItem = currentTabItem;
				// IndexOf gives -1 when nothing is selected, which matches the property's default.
				SelectedIndex = _tabItems.IndexOf(currentTabItem);
				
				UpdateSelectedContent();

				// Flags are changed after the properties and the content host are updated, and
				// just before SelectionChanged is raised.
				Monads.Do(previous, t => t.IsSelected = false);
				Monads.Do(current, t => t.IsSelected = true);

				OnSelectionChanged();
			}
		}

		private void UpdateOrder()
		{
			var lastOrderIndex = 0;

			// Tabs with an explicit order index sort first, and tabs without one keep their list
			// order after them. Each missing index gets one more than the value before it. For
			// example, indexes 2, none, 5, none sort to 2, 5, none, none, and the two missing ones
			// become 6 and 7.
			foreach (var t in _tabItems.OrderBy(t => StackPanelOrderAdvisor.GetOrderIndex(t) ?? int.MaxValue))
			{
				var orderIndex = StackPanelOrderAdvisor.GetOrderIndex(t);

				if (orderIndex != null)
					lastOrderIndex = orderIndex.Value;
				else
					lastOrderIndex++;

				StackPanelOrderAdvisor.SetOrderIndex(t, orderIndex ?? lastOrderIndex);
			}
		}

		protected virtual void UpdateSelectedContent()
		{
			// SelectedContent is the selected tab's Content, or null when no tab is selected.
			// Nothing happens when the template has no content host.
			Monads.Do(_contentHost, c => c.Content = SelectedContent);
		}

		public event EventHandler<TabItemEventArgs> QueryCanCloseTabItem;
		public event EventHandler<CanCreateTabItemEventArgs> QueryCanCreateTabItem;
		/// <summary>
		/// These query events only ask. The control itself never closes, creates or detaches a tab
		/// in response.
		/// </summary>
		public event EventHandler<TabItemEventArgs> QueryCloseTabItem;
		public event EventHandler QueryCreateTabItem;
		public event EventHandler<TabItemEventArgs> QueryDragOutTabItem;
		public event EventHandler SelectionChanged;
	}
}
