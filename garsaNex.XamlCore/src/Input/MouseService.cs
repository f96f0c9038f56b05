/*
 * Keeps process-wide mouse state in a single shared instance: the button states, the last position
 * in host coordinates and the element under the pointer, with an event raised on each change. The
 * nested MouseService is attached to each presentation source's root by a callback that runs every
 * rendered frame. Its handlers update the shared instance and then raise that instance's events.
 * The private constructor forces MouseService's static constructor to run, and that constructor
 * hooks rendering, so the first read of Instance starts the whole chain.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Input
{

    internal class MouseServiceImplSilverlight : IMouseServiceImpl
    {
        /// <summary>
        /// Lazy builds the single instance on the first read of Instance.
        /// </summary>
        static readonly Lazy<MouseServiceImplSilverlight> _instance = new Lazy<MouseServiceImplSilverlight>(() => new MouseServiceImplSilverlight());
        public static MouseServiceImplSilverlight Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        private MouseServiceImplSilverlight()
        {
            // Runs the nested MouseService's static constructor now, so the rendering hook starts
            // as soon as Instance is first read instead of waiting for that type to be touched
            // elsewhere.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MouseService).TypeHandle);
            // Both buttons count as Released until a press is seen.
            LeftButtonState = MouseButtonState.Released;
            RightButtonState = MouseButtonState.Released;
        }

        Point _hostPoint;
        public Point HostPoint
        {
            get
            {
                return _hostPoint;
            }
            // Every assignment raises MouseMove, even when the point has not changed.
            private set
            {
                _hostPoint = value;
                OnMouseMove();
            }
        }
        /// <summary>
        /// Holds the OriginalSource of the latest move event when it is a UIElement, and null
        /// otherwise.
        /// </summary>
        public UIElement LastElement { get; private set; }

        public MouseButtonState LeftButtonState { get; private set; }
        public MouseButtonState RightButtonState { get; private set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler MouseMove;
        public event MouseButtonEventHandler MouseRightButtonDown;
        public event MouseButtonEventHandler MouseRightButtonUp;

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (MouseLeftButtonDown != null)
                MouseLeftButtonDown(this, e);
        }

        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (MouseLeftButtonUp != null)
                MouseLeftButtonUp(this, e);
        }

        protected virtual void OnMouseMove()
        {
            if (MouseMove != null)
                MouseMove(this, EventArgs.Empty);
        }

        protected virtual void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            if (MouseRightButtonDown != null)
                MouseRightButtonDown(this, e);
        }

        protected virtual void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            if (MouseRightButtonUp != null)
                MouseRightButtonUp(this, e);
        }

        /// <summary>
        /// Attached once per root. Instances keep no state of their own and forward everything to
        /// Instance.
        /// </summary>
        class MouseService : ServiceBase<UIElement>
        {
            static MouseService()
            {
                CompositionTarget.Rendering += CompositionTargetOnRendering;
            }
            /// <summary>
            /// Handlers are added with handledEventsToo set to true, so the button state stays
            /// current even when a control inside the root handles the event.
            /// </summary>
            protected override void OnAttach()
            {
                base.OnAttach();
                var uiElement = Target;
                if (uiElement != null)
                {
                    uiElement.MouseMove += OnMouseMove;
                    uiElement.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
                    uiElement.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);
                    uiElement.AddHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnMouseRightButtonDown), true);
                    uiElement.AddHandler(UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(OnMouseRightButtonUp), true);
                }
            }

            /// <summary>
            /// Removes the same handlers that OnAttach added. New delegates match the earlier ones
            /// by method and target.
            /// </summary>
            protected override void OnDetach()
            {       
                base.OnDetach();
                var uiElement = Target;
                if (uiElement != null)
                {
                    uiElement.MouseMove -= OnMouseMove;
                    uiElement.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
                    uiElement.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp));
                    uiElement.RemoveHandler(UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnMouseRightButtonDown));
                    uiElement.RemoveHandler(UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(OnMouseRightButtonUp));
                }
            }

            /// <summary>
            /// The state is set before the event is raised, so subscribers reading LeftButtonState
            /// already see Pressed. The three handlers that follow use the same order.
            /// </summary>
            private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                Instance.LeftButtonState = MouseButtonState.Pressed;
                Instance.OnMouseLeftButtonDown(e);
            }
            private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                Instance.LeftButtonState = MouseButtonState.Released;
                Instance.OnMouseLeftButtonUp(e);
            }
            private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
            {
                Instance.RightButtonState = MouseButtonState.Pressed;
                Instance.OnMouseRightButtonDown(e);
            }
            private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
            {
                Instance.RightButtonState = MouseButtonState.Released;
                Instance.OnMouseRightButtonUp(e);
            }

            /// <summary>
            /// Runs every frame so that popups opened later start reporting within one frame.
            /// Every window's root, popups' included; SkipNull drops roots that are not UIElements.
            /// </summary>
            private static void CompositionTargetOnRendering(object sender, EventArgs eventArgs)
            {
                foreach (var v in PresentationSource.CurrentSources.OfType<PresentationSource>().Select(s => s.RootVisual as UIElement).SkipNull())
                {
                    // The factory is a lambda, so a MouseService is constructed only when
                    // GetServiceOrCreate invokes it.
                    v.GetServiceOrCreate(() => new MouseService());
                }
            }
            /// <summary>
            /// This handler is static, unlike the button handlers, and it writes only to the shared
            /// instance.
            /// </summary>
            private static void OnMouseMove(object sender, MouseEventArgs mouseEventArgs)
            {
                var instance = Instance;
                // Set first, since setting HostPoint raises MouseMove.
                instance.LastElement = mouseEventArgs.OriginalSource as UIElement;
                // Positions from every popup are converted to host coordinates, so all roots
                // share one coordinate space.
                instance.HostPoint = mouseEventArgs.GetPosition(UIHelper.Host);
            }
        }
    }

}
