using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.DynamicPivotGrid;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.XamlCore;

namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// One area of the query designer (filters, rows, columns or data): a header with the area's
    /// icon and caption over its items, in their order. The area runs the items' commands, reports
    /// items removed and changes of the list, and passes on drags of its items with offsets and
    /// changes in host coordinates; where a dragged item lands is the designer's choice.
    /// </summary>
    public class PivotAreaContainer : UserControl
    {
        private readonly List<AreaItemControl> _items = new List<AreaItemControl>();
        private readonly StackPanel _itemsPanel = new StackPanel();
        private readonly Image _icon = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
        private readonly TextBlock _caption = new TextBlock { FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center };
        private bool _isReadyToDrop;
        private AreaItemControl _dragItem;
        private bool _isDragging;
        private Point _dragOrigin;
        private Point _dragLast;

        public PivotAreaContainer()
        {
            var header = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            header.Children.Add(_icon);
            header.Children.Add(_caption);
            DockPanel.SetDock(header, Dock.Top);
            var root = new DockPanel();
            root.Children.Add(header);
            root.Children.Add(new ScrollViewer { Content = _itemsPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            BorderBrush = Brushes.LightGray;
            Background = Brushes.Transparent;
            Content = root;
        }

        public event EventHandler<AreaItemCommandArgs> BeforeItemCommand;

        public event EventHandler<AreaItemCommandArgs> AfterItemCommand;

        public event EventHandler<AreaItemArgs> BeforeShowContextMenu;

        public event EventHandler<DragAreaItemArgs<DragStartedEventArgs>> DragStarted;

        public event EventHandler<DragAreaItemArgs<DragDeltaEventArgs>> DragDelta;

        public event EventHandler<DragAreaItemArgs<DragCompletedEventArgs>> DragCompleted;

        /// <summary>
        /// Raised for each item taken out of the area, by RemoveItem or Clear.
        /// </summary>
        public event EventHandler<AreaItemArgs> ItemRemoved;

        public event EventHandler ItemsListChanged;

        public PivotDesignerAreaKind AreaKind { get; set; }

        public ImageSource Icon
        {
            get { return _icon.Source; }
            set { _icon.Source = value; }
        }

        public string Caption
        {
            get { return _caption.Text; }
            set { _caption.Text = value; }
        }

        /// <summary>
        /// While false the items can be neither dragged nor given commands.
        /// </summary>
        public bool IsContainerEnabled
        {
            get { return _itemsPanel.IsEnabled; }
            set { _itemsPanel.IsEnabled = value; }
        }

        /// <summary>
        /// Set while something dragged would land in this area, which is then highlighted.
        /// </summary>
        public bool IsReadyToDrop
        {
            get { return _isReadyToDrop; }
            set
            {
                _isReadyToDrop = value;
                Background = value ? new SolidColorBrush(SystemColors.HighlightColor) { Opacity = 0.2 } : Brushes.Transparent;
            }
        }

        /// <summary>
        /// A copy of the items in their order: changing it leaves the area as it is.
        /// </summary>
        public List<AreaItemControl> Items
        {
            get { return new List<AreaItemControl>(_items); }
        }

        /// <summary>
        /// The layout items that the area's items stand for, in their order.
        /// </summary>
        public List<AreaItemWrapper> GetItemWrappers()
        {
            return _items.OfType<InfoItemControl>().Select(i => i.Wrapper).ToList();
        }

        /// <summary>
        /// Puts the item last; an item the area holds already stays where it is.
        /// </summary>
        public void AddItem(AreaItemControl item, bool raiseItemsListChanged)
        {
            if (item == null || _items.Contains(item))
                return;
            _items.Add(item);
            _itemsPanel.Children.Add(item);
            item.Area = this;
            item.MouseLeftButtonDown += OnItemMouseLeftButtonDown;
            item.MouseMove += OnItemMouseMove;
            item.MouseLeftButtonUp += OnItemMouseLeftButtonUp;
            item.LostMouseCapture += OnItemLostMouseCapture;
            if (raiseItemsListChanged)
                OnItemsListChanged();
        }

        /// <summary>
        /// Takes the item out and raises ItemRemoved; nothing happens for null or an item that the
        /// area does not hold.
        /// </summary>
        public void RemoveItem(AreaItemControl item, bool raiseItemsListChanged)
        {
            if (item == null || !_items.Remove(item))
                return;
            _itemsPanel.Children.Remove(item);
            item.Area = null;
            item.MouseLeftButtonDown -= OnItemMouseLeftButtonDown;
            item.MouseMove -= OnItemMouseMove;
            item.MouseLeftButtonUp -= OnItemMouseLeftButtonUp;
            item.LostMouseCapture -= OnItemLostMouseCapture;
            var handler = ItemRemoved;
            if (handler != null)
                handler(this, new AreaItemArgs(item));
            if (raiseItemsListChanged)
                OnItemsListChanged();
        }

        /// <summary>
        /// Removes the items one by one, each with ItemRemoved and ItemsListChanged.
        /// </summary>
        public void Clear()
        {
            foreach (var item in Items)
                RemoveItem(item, true);
        }

        /// <summary>
        /// Runs an item's command between BeforeItemCommand and AfterItemCommand. A move changes
        /// the order of the items; a removal raises ItemRemoved as RemoveItem does.
        /// </summary>
        internal void RunItemCommand(AreaItemControl item, AreaItemCommand command)
        {
            var index = _items.IndexOf(item);
            if (index < 0)
                return;
            var args = new AreaItemCommandArgs(item, command);
            var before = BeforeItemCommand;
            if (before != null)
                before(this, args);
            if (command == AreaItemCommand.Remove)
            {
                RemoveItem(item, true);
            }
            else
            {
                var newIndex = command == AreaItemCommand.MoveUp ? index - 1 : index + 1;
                if (newIndex >= 0 && newIndex < _items.Count)
                {
                    _items.RemoveAt(index);
                    _items.Insert(newIndex, item);
                    _itemsPanel.Children.Remove(item);
                    _itemsPanel.Children.Insert(newIndex, item);
                    OnItemsListChanged();
                }
            }
            var after = AfterItemCommand;
            if (after != null)
                after(this, args);
        }

        internal void OnBeforeShowContextMenu(AreaItemControl item)
        {
            var handler = BeforeShowContextMenu;
            if (handler != null)
                handler(this, new AreaItemArgs(item));
        }

        private void OnItemsListChanged()
        {
            var handler = ItemsListChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private Point GetHostPosition(MouseEventArgs e)
        {
            return UIHelper.TransformToHost(this).Transform(e.GetPosition(this));
        }

        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1)
                return;
            _dragItem = (AreaItemControl)sender;
            _dragOrigin = _dragLast = GetHostPosition(e);
            _dragItem.CaptureMouse();
        }

        /// <summary>
        /// The drag starts once the mouse has gone the system's drag distance; each move then
        /// reports its change from the one before.
        /// </summary>
        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragItem != sender)
                return;
            var position = GetHostPosition(e);
            if (!_isDragging)
            {
                if (Math.Abs(position.X - _dragOrigin.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(position.Y - _dragOrigin.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                _isDragging = true;
                var started = DragStarted;
                if (started != null)
                    started(this, new DragAreaItemArgs<DragStartedEventArgs>(_dragItem, new DragStartedEventArgs(_dragOrigin.X, _dragOrigin.Y)));
            }
            var delta = DragDelta;
            if (delta != null)
                delta(this, new DragAreaItemArgs<DragDeltaEventArgs>(_dragItem, new DragDeltaEventArgs(position.X - _dragLast.X, position.Y - _dragLast.Y)));
            _dragLast = position;
        }

        private void OnItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragItem == sender)
                EndDrag(GetHostPosition(e), false);
        }

        private void OnItemLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (_dragItem == sender)
                EndDrag(_dragLast, true);
        }

        /// <summary>
        /// DragCompleted gives the change from where the drag started.
        /// </summary>
        private void EndDrag(Point position, bool canceled)
        {
            var item = _dragItem;
            var wasDragging = _isDragging;
            _dragItem = null;
            _isDragging = false;
            item.ReleaseMouseCapture();
            var completed = DragCompleted;
            if (wasDragging && completed != null)
                completed(this, new DragAreaItemArgs<DragCompletedEventArgs>(item, new DragCompletedEventArgs(position.X - _dragOrigin.X, position.Y - _dragOrigin.Y, canceled)));
        }
    }
}
