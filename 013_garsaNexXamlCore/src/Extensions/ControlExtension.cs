using System.Windows;

namespace garsaNex.XamlCore.Extensions
{
    public static class ControlExtension
    {
        /// <summary>
        /// Default is a zero corner radius; templates can read this to round corners on controls
        /// that have no such property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyPropertyManager.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ControlExtension), new PropertyMetadata(default(CornerRadius)));

        public static void SetCornerRadius(UIElement element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(UIElement element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }
    }
}
