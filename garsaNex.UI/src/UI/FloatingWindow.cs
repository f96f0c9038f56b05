/*
 * Shows a window-like control inside an in-app popup rather than a top-level window. The control
 * sits in its own Canvas together with a faint full-host border, and that Canvas is what gets
 * opened in the popup. Show and ShowDialog open the popup and set Status, and Close reverses both;
 * in modal mode Close also hides the border and hands DialogResult to the caller's callback.
 * Position and size flow through a layout binding proxy tied to Left, Top, Width and Height. The
 * window is centered after the first layout pass and on host resizes, until Left or Top is set.
 * WindowState changes swap between a saved normal box and the full host box.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using garsaNex.Behaviors;
using garsaNex.Core;
using garsaNex.UI.Controls;
using garsaNex.XamlCore;
using garsaNex.XamlCore.CommandCore;
using PropertyCore = garsaNex.XamlCore.PropertyCore;
using System.Runtime.CompilerServices;
using Size = System.Windows.Size;

namespace garsaNex.UI
{
    public class FloatingWindow : WindowBaseXm, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ShowHeaderProperty = DependencyPropertyManager.Register("ShowHeader", typeof(bool), typeof(FloatingWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty FrameKindProperty = DependencyPropertyManager.Register("FrameKind", typeof(WindowFrameKind), typeof(FloatingWindow), new PropertyMetadata(WindowFrameKind.Border));

        public static readonly DependencyProperty ResizableProperty = DependencyPropertyManager.Register("Resizable", typeof(bool), typeof(FloatingWindow), new PropertyMetadata(false));

        public static readonly DependencyProperty IsActiveProperty = DependencyPropertyManager.Register("IsActive", typeof(bool), typeof(FloatingWindow), new PropertyMetadata(false, PropertyCore.DP.Callback<FloatingWindow>(w=>w.OnIsActiveChanged)));

        public static readonly DependencyProperty IconProperty = DependencyPropertyManager.Register("Icon", typeof(ImageSource), typeof(FloatingWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty WindowStateProperty = DependencyPropertyManager.Register("WindowState", typeof(WindowState), typeof(FloatingWindow), new PropertyMetadata(WindowState.Normal, PropertyCore.DP.Callback<FloatingWindow,WindowState>((f,o,n)=>f.OnWindowStateChanged(o,n))));

        public static readonly DependencyProperty ButtonsProperty = DependencyPropertyManager.Register("Buttons", typeof(WindowButtonsSource), typeof(FloatingWindow), new PropertyMetadata(null));

        /// <summary>
        /// Top and Left default to NaN; any change to either marks the location as manual, which
        /// stops automatic centering.
        /// </summary>
        public static readonly DependencyProperty TopProperty = DependencyPropertyManager.Register("Top", typeof(double), typeof(FloatingWindow), new PropertyMetadata(double.NaN, PropertyCore.DP.Callback<FloatingWindow>(w=>w.OnPositionChanged)));

        public static readonly DependencyProperty LeftProperty = DependencyPropertyManager.Register("Left", typeof(double), typeof(FloatingWindow), new PropertyMetadata(double.NaN, PropertyCore.DP.Callback<FloatingWindow>(w=>w.OnPositionChanged)));

        public static readonly DependencyProperty WindowStartupLocationProperty = DependencyPropertyManager.Register("WindowStartupLocation", typeof(WindowStartupLocation), typeof(FloatingWindow), new PropertyMetadata(WindowStartupLocation.Manual));

        /// <summary>
        /// The three commands are bound on this control in the constructor, so they work when
        /// raised from elements inside its template.
        /// </summary>
        public static readonly RoutedCommand CloseCommand = new RoutedCommand();

        public static readonly RoutedCommand SetWindowStateCommand = new RoutedCommand();

        public static readonly RoutedCommand CloseWithDialogResultCommand = new RoutedCommand();

        /// <summary>
        /// Holds the modal border first and this window second, so the window is drawn above the
        /// border; this Canvas, not the window, is what goes into the popup.
        /// </summary>
        readonly Canvas _host;
        readonly Behaviors.LayoutManagerBindingProxy _layoutBindingProxy;
        readonly Border _modalBorder;
        bool _isHeaderActive;
        Nullable<Boolean> _dialogResult;
        /// <summary>
        /// Set only by ShowDialog; disposing it passes the current DialogResult to the caller's
        /// callback.
        /// </summary>
        IDisposable _modalDisposer;
        /// <summary>
        /// The layout box saved the last time WindowState left Normal, used to restore it.
        /// </summary>
        Rect _normalLayoutBox;
        /// <summary>
        /// Non-null exactly while shown; Close treats null as already closed.
        /// </summary>
        Popup _popup;
        WindowStatus _status;
        bool _isManualLocation = false;

        public FloatingWindow()
        {
            DefaultStyleKey = typeof(FloatingWindow);

            CommandBindingCollection commands = CommandManager.GetCommandBindings(this);

            _host = new Canvas();
            // Black with alpha 10 of 255, which dims the host only slightly while the border is
            // visible.
            _modalBorder = new Border {Visibility = Visibility.Collapsed, Background = new SolidColorBrush(Color.FromArgb(10, 0, 0, 0))};
            _host.Children.Add(_modalBorder);
            _host.Children.Add(this);

            commands.Add(new CommandBinding(CloseCommand, ExecutedCloseCommand));
            commands.Add(new CommandBinding(SetWindowStateCommand, ExecutedSetWindowStateCommand));
            commands.Add(new CommandBinding(CloseWithDialogResultCommand, ExecutedCloseWithDialogResultCommand));

            UpdateModalBorderSize();

            // The static HostSizeChanged event reaches this window through a listener whose detach
            // action unsubscribes it again.
            WeakEventListener<FloatingWindow, Object, EventArgs> weakEventListener = new WeakEventListener<FloatingWindow, object, EventArgs>(this)
                                                                                     {
                                                                                         OnEventAction = (instance, source, eventArgs) => instance.OnHostSizeChanged(),
                                                                                         OnDetachAction = listener => UIHelper.HostSizeChanged -= listener.OnEvent
                                                                                     };
            // Connects Left, Top, Width and Height to a render-transform layout manager;
            // MoveWindowToCenter moves the window through this proxy.
            _layoutBindingProxy = new Behaviors.LayoutManagerBindingProxy(
                                                                          new RenderTransformLayoutManager(true) {LayoutManager = CanvasLayoutManager.LayoutRoundingInstance},
                                                                          this,
                                                                          LeftProperty, TopProperty, WidthProperty, HeightProperty);


            LayoutManager.SetManager(this, new Behaviors.WrappedLayoutManager(_layoutBindingProxy));

            // Subscribed last, because OnHostSizeChanged calls MoveWindowToCenter, which needs
            // _layoutBindingProxy to exist.
            UIHelper.HostSizeChanged += weakEventListener.OnEvent;
        }

        public WindowButtonsSource Buttons
        {
            get { return (WindowButtonsSource) GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        /// <summary>
        /// Null until it is set, e.g. by CloseWithDialogResultCommand. ShowDialog resets it to null on
        /// every show. Setting another value while the window is shown closes it.
        /// </summary>
        public override Nullable<Boolean> DialogResult
        {
            get { return _dialogResult; }
            set
            {
                // Assigning the current value returns early and does not close the window, so the
                // close command calls Close itself in that case.
                if(_dialogResult == value) return;
                _dialogResult = value;
                if(_status != WindowStatus.Hidden)
                    Close();
            }
        }

        public WindowFrameKind FrameKind
        {
            get { return (WindowFrameKind) GetValue(FrameKindProperty); }
            set { SetValue(FrameKindProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource) GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsActive
        {
            get { return (Boolean) GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public bool IsHeaderActive
        {
            get { return _isHeaderActive; }
            protected set
            {
                // No equality check here, so every assignment raises PropertyChanged, even an
                // unchanged value.
                _isHeaderActive = value;
                OnPropertyChanged();
            }
        }

        public double Left
        {
            get { return (double) GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        public bool Resizable
        {
            get { return (Boolean) GetValue(ResizableProperty); }
            set { SetValue(ResizableProperty, value); }
        }

        public bool ShowHeader
        {
            get { return (Boolean) GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        public WindowStatus Status
        {
            get { return _status; }
            private set
            {
                if(_status == value) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        public double Top
        {
            get { return (double) GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        public WindowStartupLocation WindowStartupLocation
        {
            get { return (WindowStartupLocation) GetValue(WindowStartupLocationProperty); }
            set { SetValue(WindowStartupLocationProperty, value); }
        }

        public WindowState WindowState
        {
            get { return (WindowState) GetValue(WindowStateProperty); }
            set { SetValue(WindowStateProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs only for CenterScreen, or CenterOwner over a shown owner element, while no manual
        /// position has been set. It needs a measured client box, which is why it waits for layout or
        /// a host resize.
        /// </summary>
        void MoveWindowToCenter()
        {
            var owner = Owner as UIElement;
            bool overOwner = WindowStartupLocation == WindowStartupLocation.CenterOwner && owner != null && owner.IsVisible;
            if(_isManualLocation || (WindowStartupLocation != WindowStartupLocation.CenterScreen && !overOwner))
                return;

            // For CenterOwner the window is centered over the owner's box in host coordinates;
            // otherwise it is centered over the whole host.
            Rect hostBox = overOwner ? UIHelper.GetHostRelativeBox(owner) : UIHelper.GetHostBox();

            Rect clientBox = UIHelper.GetClientBox(this);

            Rect layoutBox = Common.CalcAlignBox(hostBox, clientBox, HorizontalAlignment.Center, VerticalAlignment.Center);

            _layoutBindingProxy.Position = Common.GetTopLeft(layoutBox);
            // Reset after the move, so the window can still be recentered on later host resizes
            // even if the move itself reported a position change.
            _isManualLocation = false;
        }

        void OnPositionChanged()
        {
            _isManualLocation = true;
        }

        public void Close()
        {
            // Closing an already closed window does nothing; a Closing handler can keep it open.
            if(_popup == null || !OnClosing()) return;

            if(_status == WindowStatus.Modal)
            {
                // The field is cleared before Dispose, so this disposer runs once; the callback
                // sees DialogResult while the popup is still open and Status is still Modal.
                IDisposable modalDisposer = _modalDisposer;
                _modalDisposer = null;
                _modalBorder.Visibility = Visibility.Collapsed;
                modalDisposer.Dispose();
            }
            // Status becomes Hidden only after the popup is torn down, so a Closed handler may
            // call Show or ShowDialog again.
            CloseImpl();

            Status = WindowStatus.Hidden;
            OnClosed();
        }

        void CloseImpl()
        {
            // Removed here as well, in case the window closes before its first layout pass.
            LayoutUpdated -= OnLayoutUpdated;
            _popup.IsOpen = false;
            // Detaching the child frees _host to be placed in a new popup on the next show.
            _popup.Child = null;
            _popup = null;
        }

        void ShowImpl()
        {
            _popup = PopupPlacementService.OpenInPopup(_host, true);

            // A one-shot handler: the client box can be measured only after layout, so centering
            // waits for the first layout pass.
            LayoutUpdated += OnLayoutUpdated;
        }

        void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            // Unsubscribes before centering, so centering runs once per show and not on every
            // later layout pass.
            LayoutUpdated -= OnLayoutUpdated;
            MoveWindowToCenter();
        }

        public void Show()
        {
            if(Status != WindowStatus.Hidden)
                throw new InvalidOperationException("Window is not hidden");

            // Non-modal: the modal border stays collapsed and no result callback is stored.
            ShowImpl();
            Status = WindowStatus.Floating;
        }

        /// <summary>
        /// Shows the window modally; its Closed event tells when it is closed.
        /// </summary>
        public override void ShowDialog()
        {
            ShowDialog(result => { });
        }

        public void ShowDialog(Action<Boolean?> onResult)
        {
            if(Status != WindowStatus.Hidden)
                throw new InvalidOperationException("Window is not hidden");

            // Status is still Hidden here, so this reset does not trigger the close in the
            // DialogResult setter.
            DialogResult = null;
            // The callback is deferred until Close disposes this object, and it reads DialogResult
            // at that moment, not now.
            _modalDisposer = new DelegateDisposable(() => onResult(DialogResult));

            // The border is shown before the popup opens; Status becomes Modal only after
            // ShowImpl, so during opening the window still reports Hidden.
            _modalBorder.Visibility = Visibility.Visible;
            ShowImpl();

            Status = WindowStatus.Modal;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        void ExecutedCloseCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        void ExecutedCloseWithDialogResultCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a bool or null; any other type throws InvalidCastException. A new
            // result closes the window itself; the same one again closes it here.
            var result = (Boolean?) e.Parameter;
            if(DialogResult != result)
                DialogResult = result;
            else
                Close();
        }

        void ExecutedSetWindowStateCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a WindowState value; null or any other type makes the unboxing
            // cast throw.
            WindowState = (WindowState) e.Parameter;
        }

        void OnHostSizeChanged()
        {
            // The border is resized on every host resize; recentering happens only while the
            // location is not manual.
            UpdateModalBorderSize();
            MoveWindowToCenter();
        }

        void OnIsActiveChanged()
        {
        }

        void OnWindowStateChanged(WindowState oldState, WindowState newState)
        {
            var manager = CanvasLayoutManager.Instance;
            // Saved only when leaving Normal, so Normal→Maximized→Minimized→Normal still restores
            // the box from before maximizing.
            if(oldState == WindowState.Normal)
                _normalLayoutBox = manager.GetLayoutBox(this);

            // Any state other than Normal and Maximized, such as Minimized, leaves the layout box
            // unchanged.
            switch(newState)
            {
            case WindowState.Normal:
                manager.SetLayoutBox(this, _normalLayoutBox);
                break;
            case WindowState.Maximized:
                manager.SetLayoutBox(this, UIHelper.GetHostBox());
                break;
            }
        }

        void UpdateModalBorderSize()
        {
            // Keeps the modal border covering the whole host box, so it dims everything behind a
            // modal window.
            CanvasLayoutManager.Instance.SetLayoutBox(_modalBorder, UIHelper.GetHostBox());
        }
    }
}
