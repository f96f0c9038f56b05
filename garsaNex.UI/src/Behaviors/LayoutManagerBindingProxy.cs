/*
 * Keeps a UI element's layout, as an ILayoutManager reports it, in step with four double
 * properties (Left, Top, Width, Height) and two composite ones (Position, Size) on a
 * DependencyObject, so XAML bindings can drive or follow it. The constructors can bind these
 * properties TwoWay to the target's own dependency properties, then seed Position and Size from
 * the layout manager. Each change callback updates the matching composite or component values and
 * writes the result back through SetPosition or SetSize. The shared _lock flag makes the callbacks
 * fired by those nested writes return at once, so one outside change leads to one write to the
 * layout manager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using garsaNex.XamlCore;
using PropertyCore = garsaNex.XamlCore.PropertyCore;

namespace garsaNex.Behaviors
{
    public class LayoutManagerBindingProxy : DependencyObject
    {
        //避免property changed重复取值出现死循环问题
        private readonly ILayoutManager _layoutManager;
        private readonly UIElement _target;
        /// <summary>
        /// True while a constructor or a change callback is setting properties itself; every change
        /// callback returns early while it is set.
        /// </summary>
        private bool _lock;

        /// <summary>
        /// Creates a proxy with no bindings to the target, so the values here reach the target only
        /// through the layout manager.
        /// </summary>
        public LayoutManagerBindingProxy(ILayoutManager layoutManager, UIElement target)
        {
            _layoutManager = layoutManager;
            _target = target;
            // No lock is held here, so if a value differs from its default, OnPositionChanged or
            // OnSizeChanged runs. It fills Left and Top or Width and Height and writes the value
            // it just read back through SetPosition or SetSize.
            Position = _layoutManager.GetPosition(_target);
            Size = _layoutManager.GetSize(_target);
        }

        /// <summary>
        /// Binds each component property TwoWay to the given property on the target, so later edits
        /// on either side reach the other.
        /// </summary>
        public LayoutManagerBindingProxy(ILayoutManager layoutManager, UIElement target,
            DependencyProperty leftProperty,
            DependencyProperty topProperty,
            DependencyProperty widthProperty,
            DependencyProperty heightProperty)
        {
            _layoutManager = layoutManager;
            _target = target;

            // The lock stays on while the bindings are attached and the first values are set. The
            // values pulled from the target and the Position and Size read from the layout manager
            // are stored without calling SetPosition or SetSize, and neither set overwrites the
            // other.
            _lock = true;
            BindingOperations.SetBinding(this, LeftProperty,
                                         new Binding
                                         {
                                             Path = new PropertyPath(leftProperty),
                                             Source = target,
                                             Mode = BindingMode.TwoWay
                                         });
            BindingOperations.SetBinding(this, TopProperty,
                                         new Binding
                                         {
                                             Path = new PropertyPath(topProperty),
                                             Source = target,
                                             Mode = BindingMode.TwoWay
                                         });
            BindingOperations.SetBinding(this, WidthProperty,
                                         new Binding
                                         {
                                             Path = new PropertyPath(widthProperty),
                                             Source = target,
                                             Mode = BindingMode.TwoWay
                                         });
            BindingOperations.SetBinding(this, HeightProperty,
                                         new Binding
                                         {
                                             Path = new PropertyPath(heightProperty),
                                             Source = target,
                                             Mode = BindingMode.TwoWay
                                         });

            // Position and Size come from the layout manager, while Left, Top, Width and Height
            // keep what the bindings read from the target, so the two sets can start out
            // different.
            Position=_layoutManager.GetPosition(_target);
            Size=_layoutManager.GetSize(_target);
            // From here on, a change arriving through any binding runs its callback normally.
            _lock = false;
        }

        /// <summary>
        /// Follows the four-property constructor, but binds Size and Position directly to composite
        /// properties on the target.
        /// </summary>
        public LayoutManagerBindingProxy(ILayoutManager layoutManager, UIElement target,
            DependencyProperty sizeProperty,
            DependencyProperty positionProperty)
        {
            _layoutManager = layoutManager;
            _target = target;

            _lock = true;
            BindingOperations.SetBinding(this, SizeProperty,
                                         new Binding
                                         {
                                             Path = new PropertyPath(sizeProperty),
                                             Source = target,
                                             Mode = BindingMode.TwoWay
                                         });
            BindingOperations.SetBinding(this, PositionProperty,
                                         new Binding
                                         {
                                             Path = new PropertyPath(positionProperty),
                                             Source = target,
                                             Mode = BindingMode.TwoWay
                                         });

            // The lock only silences this class's callbacks, so these values also flow out through
            // the TwoWay bindings to the target's bound properties.
            Position = _layoutManager.GetPosition(_target);
            Size = _layoutManager.GetSize(_target);
            _lock = false;
        }

        /// <summary>
        /// Returns the manager passed at construction; the readonly field is never replaced.
        /// </summary>
        public ILayoutManager LayoutManager
        {
            get { return _layoutManager; }
        }

        #region public double Height
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Defaults to 0.0; the metadata routes each change of value to OnHeightChanged.
        /// </summary>
        public static readonly DependencyProperty HeightProperty
            = DependencyPropertyManager.Register("Height", typeof(double)
            , typeof(LayoutManagerBindingProxy),new PropertyMetadata(0.0,PropertyCore.DP.Callback<LayoutManagerBindingProxy>(l=>l.OnHeightChanged)));

        /// <summary>
        /// Rebuilds Size from the current Width and Height and sends it to the layout manager. For
        /// example, with Width 100 and Height changing to 40, it calls SetSize(target, (100,40)). A
        /// negative dimension makes the Size constructor throw.
        /// </summary>
        private void OnHeightChanged()
        {
            if (_lock)
                return;
            _lock = true;
            Size = new Size(Width, Height);
            _layoutManager.SetSize(_target, Size);
            _lock = false;
        }
        #endregion

        #region public double Left
        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }
        public static readonly DependencyProperty LeftProperty
            = DependencyPropertyManager.Register("Left", typeof(double)
            , typeof(LayoutManagerBindingProxy), new PropertyMetadata(0.0, PropertyCore.DP.Callback<LayoutManagerBindingProxy>(l => l.OnLeftChanged)));


        /// <summary>
        /// Example: with Top at 5, Left changing to 10 gives Position (10,5), which goes to
        /// SetPosition. OnPositionChanged ignores the nested Position change because the lock is
        /// set.
        /// </summary>
        private void OnLeftChanged()
        {
            if (_lock)
                return;
            _lock = true;
            Position = new Point(Left, Top);
            _layoutManager.SetPosition(_target, Position);
            _lock = false;
        }
        #endregion

        #region public Point Position
        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
        public static readonly DependencyProperty PositionProperty
            = DependencyPropertyManager.Register("Position", typeof(Point)
            , typeof(LayoutManagerBindingProxy), new PropertyMetadata(new Point(), PropertyCore.DP.Callback<LayoutManagerBindingProxy>(l => l.OnPositionChanged)));

        /// <summary>
        /// Splits the new Position into Left and Top, which pass on to the target if bound, then
        /// sends it to the layout manager. The Left and Top callbacks see the lock and skip their
        /// own SetPosition.
        /// </summary>
        private void OnPositionChanged()
        {
            if (_lock)
                return;
            
            _lock = true;
            Left = Position.X;
            Top = Position.Y;
            _layoutManager.SetPosition(_target, Position);
            _lock = false;
        }
        #endregion

        #region public Size Size
        public Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        public static readonly DependencyProperty SizeProperty
            = DependencyPropertyManager.Register("Size", typeof(Size)
            , typeof(LayoutManagerBindingProxy), new PropertyMetadata(new Size(), PropertyCore.DP.Callback<LayoutManagerBindingProxy>(l => l.OnSizeChanged)));

        /// <summary>
        /// Works like OnPositionChanged, but for Size, copying it into Width and Height before
        /// calling SetSize.
        /// </summary>
        private void OnSizeChanged()
        {
            if (_lock)
                return;
            _lock = true;
            Width = Size.Width;
            Height = Size.Height;
            _layoutManager.SetSize(_target, Size);
            _lock = false;
        }
        #endregion

        #region public double Top
        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }
        public static readonly DependencyProperty TopProperty
            = DependencyPropertyManager.Register("Top", typeof(double)
            , typeof(LayoutManagerBindingProxy), new PropertyMetadata(0.0, PropertyCore.DP.Callback<LayoutManagerBindingProxy>(l => l.OnTopChanged)));

        /// <summary>
        /// Works like OnLeftChanged, but for the vertical coordinate.
        /// </summary>
        private void OnTopChanged()
        {
            if (_lock)
                return;
            _lock = true;
            Position = new Point(Left,Top);
            _layoutManager.SetPosition(_target, Position);
            _lock = false;
        }
        #endregion

        #region public double Width
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        public static readonly DependencyProperty WidthProperty
            = DependencyPropertyManager.Register("Width", typeof(double)
            , typeof(LayoutManagerBindingProxy), new PropertyMetadata(0.0, PropertyCore.DP.Callback<LayoutManagerBindingProxy>(l => l.OnWidthChanged)));

        /// <summary>
        /// Works like OnHeightChanged; both dimensions always go to the layout manager together in
        /// one Size.
        /// </summary>
        private void OnWidthChanged()
        {
            if (_lock)
                return;
            _lock = true;
            Size = new Size(Width, Height);
            _layoutManager.SetSize(_target, Size);
            _lock = false;
        }
        #endregion
    }
}
