using System;
using System.Windows;

namespace garsaNex.XamlCore.Input
{
    /// <summary>
    /// The application-wide mouse, as xmMouse reports it: the pointer's host point, its moves and the left
    /// button presses anywhere in the host.
    /// </summary>
    public static class MouseXm
    {
        private static event EventHandler<MouseButtonEventArgsXm> mouseLeftButtonDown;

        static MouseXm()
        {
            xmMouse.MouseLeftButtonDown += (sender, e) =>
            {
                var handler = mouseLeftButtonDown;
                if (handler != null)
                    handler(sender, new MouseButtonEventArgsXm(e));
            };
        }

        public static event EventHandler<MouseButtonEventArgsXm> MouseLeftButtonDown
        {
            add { mouseLeftButtonDown += value; }
            remove { mouseLeftButtonDown -= value; }
        }

        public static event EventHandler MouseMove
        {
            add { xmMouse.MouseMove += value; }
            remove { xmMouse.MouseMove -= value; }
        }

        public static Point HostPoint
        {
            get { return xmMouse.HostPoint; }
        }
    }
}
