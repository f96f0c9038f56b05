using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Extensions
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The scroll viewer of the items control's template; null until the template is applied.
        /// </summary>
        public static ScrollViewer GetScrollHost(this ItemsControl itemsControl)
        {
            return itemsControl.GetVisualDescendant<ScrollViewer>(null);
        }

        /// <summary>
        /// The first T below the element, depth first, with the given name, or of any name for a
        /// null name; null when there is none.
        /// </summary>
        public static T GetVisualDescendant<T>(this DependencyObject element, string name) where T : FrameworkElement
        {
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child as T;
                if (found != null && (name == null || found.Name == name))
                {
                    return found;
                }
                found = child.GetVisualDescendant<T>(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
