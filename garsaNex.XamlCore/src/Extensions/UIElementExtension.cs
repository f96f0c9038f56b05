using System.Windows;

namespace garsaNex.XamlCore.Extensions
{
    public static class UIElementExtension
    {
        public static void Show(this UIElement element)
        {
            element.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapses the element, so it takes no room in the layout.
        /// </summary>
        public static void Hide(this UIElement element)
        {
            element.Visibility = Visibility.Collapsed;
        }
    }
}
