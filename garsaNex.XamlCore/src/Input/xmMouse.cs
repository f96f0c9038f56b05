/*
 * Public static entry point for mouse state. Event subscriptions are forwarded to the
 * implementation taken from FrameworkServices.MouseServiceImpl. Position and hit-test queries are
 * derived from that implementation's host-coordinate point.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Input
{
    public static class xmMouse
    {
        public static event MouseButtonEventHandler MouseLeftButtonDown
        {
            add { MouseServiceImpl.MouseLeftButtonDown += value; }
            remove { MouseServiceImpl.MouseLeftButtonDown -= value; }
        }
        public static event MouseButtonEventHandler MouseLeftButtonUp
        {
            add { MouseServiceImpl.MouseLeftButtonUp += value; }
            remove { MouseServiceImpl.MouseLeftButtonUp -= value; }
        }
        public static event EventHandler MouseMove
        {
            add { MouseServiceImpl.MouseMove += value; }
            remove { MouseServiceImpl.MouseMove -= value; }
        }
        public static event MouseButtonEventHandler MouseRightButtonDown
        {
            add { MouseServiceImpl.MouseRightButtonDown += value; }
            remove { MouseServiceImpl.MouseRightButtonDown -= value; }
        }
        public static event MouseButtonEventHandler MouseRightButtonUp
        {
            add { MouseServiceImpl.MouseRightButtonUp += value; }
            remove { MouseServiceImpl.MouseRightButtonUp -= value; }
        }

        /// <summary>
        /// Read once when the class initializes, so later changes to
        /// FrameworkServices.MouseServiceImpl are not seen here.
        /// </summary>
        static readonly IMouseServiceImpl MouseServiceImpl = FrameworkServices.MouseServiceImpl;
        public static DependencyObject DirectlyOver
        {
            get
            {
                // Hit-tests at the host point, passing LastElement along. LastOrDefault returns
                // the final element found, or null if none is found.
                return UIHelper.FindElementsInHostCoordinates(HostPoint, MouseServiceImpl.LastElement).LastOrDefault();
            }
        }

        public static Point GetPosition(UIElement relativeTo = null)
        {
            // Inverts the element-to-host transform to map the host point into the element's
            // space. For example, an element translated to (100, 50) with the pointer at host
            // (130, 80) gives (30, 30).
            return UIHelper.TransformToHost(relativeTo).Inverse.Transform(HostPoint);
        }

        public static Point HostPoint { get { return MouseServiceImpl.HostPoint; } }
        public static MouseButtonState LeftButtonState { get { return MouseServiceImpl.LeftButtonState; } }
        public static MouseButtonState RightButtonState { get { return MouseServiceImpl.RightButtonState; } }
    }
}
