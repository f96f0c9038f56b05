using System.Runtime.CompilerServices;
using System.Windows;

namespace garsaNex.XamlCore.Input
{
    /// <summary>
    /// The mouse for the behaviors: position and the element under it come from the shared mouse
    /// service (xmMouse); capture goes through one MouseHelper on the host, which also records the
    /// button states here.
    /// </summary>
    public static class Mouse
    {
        private static MouseHelper helper;

        public static MouseButtonState LeftButton { get; set; } = MouseButtonState.Released;

        public static MouseButtonState RightButton { get; set; } = MouseButtonState.Released;

        public static Point HostPoint
        {
            get { return xmMouse.HostPoint; }
        }

        public static DependencyObject DirectlyOver
        {
            get { return xmMouse.DirectlyOver; }
        }

        public static Point GetPosition(UIElement relativeTo)
        {
            return xmMouse.GetPosition(relativeTo);
        }

        /// <summary>
        /// Starts the shared mouse service, which follows the mouse over every root, and the helper on
        /// the host once there is one.
        /// </summary>
        public static void EnsureGlobalMouseInteractionEnabled()
        {
            RuntimeHelpers.RunClassConstructor(typeof(xmMouse).TypeHandle);
            var host = UIHelper.Host;
            if (helper == null && host != null)
                helper = new MouseHelper(host);
        }

        /// <summary>
        /// False when the element refuses capture or there is no host yet.
        /// </summary>
        public static bool Capture(UIElement element)
        {
            EnsureGlobalMouseInteractionEnabled();
            return helper != null && helper.Capture(element);
        }

        public static void Release()
        {
            if (helper != null)
                helper.Release();
        }
    }
}
