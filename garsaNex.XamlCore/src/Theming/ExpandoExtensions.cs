using System.Linq;
using System.Windows;
using garsaNex.XamlCore.Experimental;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// Expando values: named values that an element carries for its theme style, e.g.
    /// "Background_Selected" for its background while selected. They live in the element's
    /// ExpandoProperties, one entry a name.
    /// </summary>
    public static class ExpandoExtensions
    {
        public static readonly DependencyProperty ExpandoPropertiesProperty =
            DependencyProperty.RegisterAttached("ExpandoProperties", typeof(ExpandoPropertyCollection), typeof(ExpandoExtensions), new PropertyMetadata(null));

        /// <summary>
        /// Sets the element's expando value of that name, replacing an earlier one.
        /// </summary>
        public static void SetExpandoValue(this DependencyObject element, string name, object value)
        {
            var properties = element.GetValueOrCreate(ExpandoPropertiesProperty, () => new ExpandoPropertyCollection());
            var property = properties.FirstOrDefault(p => p.PropertyName == name);
            if (property == null)
            {
                properties.Add(property = new ExpandoProperty { PropertyName = name });
            }
            property.PropertyType = value == null ? typeof(object) : value.GetType();
            property.Value = value;
        }
    }
}
