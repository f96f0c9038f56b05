using System.Windows;

namespace garsaNex.UI
{
    /// <summary>
    /// Prepares the windows that controls open.
    /// </summary>
    public static class LanvafenWindowUtils
    {
        /// <summary>
        /// Makes the owner the window's owner, over which a CenterOwner window is centred, and returns the
        /// window.
        /// </summary>
        public static T InitWindow<T>(T window, DependencyObject owner) where T : WindowBaseXm
        {
            window.Owner = owner;
            return window;
        }
    }
}
