using System.Windows;
using System.Windows.Input;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Keyboard focus queries.
    /// </summary>
    public static class FocusHelper
    {
        /// <summary>
        /// True when the element itself or an element in its visual subtree has the keyboard focus.
        /// </summary>
        public static bool HasFocus(DependencyObject element)
        {
            var focused = Keyboard.FocusedElement as DependencyObject;
            return focused != null && focused.IsVisualDescendantOf(element);
        }
    }
}
