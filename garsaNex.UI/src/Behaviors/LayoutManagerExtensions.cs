/*
 * Lets any ILayoutManager read or write an element's whole layout rectangle in one call. It does
 * this by combining the manager's separate position and size getters and setters.
 */
using System.Windows;
using garsaNex.XamlCore;

namespace garsaNex.Behaviors
{
    public static class LayoutManagerExtensions
    {
        public static Rect GetLayoutBox(this ILayoutManager manager, UIElement uie)
        {
            return new Rect(manager.GetPosition(uie), manager.GetSize(uie));
        }

        public static void SetLayoutBox(this ILayoutManager manager, UIElement uie, Rect layoutBox)
        {
            manager.SetPosition(uie, layoutBox.GetTopLeft());
            manager.SetSize(uie, layoutBox.Size);
        }
    }
}
