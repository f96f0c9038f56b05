using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// The application's theme and the ways elements take their values and styles from it.
    /// </summary>
    public static class ThemeManager
    {
        private static readonly DependencyProperty DefaultStyleKeyProperty = DependencyPropertyManager.GetDependencyProperty("DefaultStyleKey", typeof(FrameworkElement));

        /// <summary>
        /// The theme the host application runs with; null until the host sets it.
        /// </summary>
        public static ThemeBase Current { get; set; }

        /// <summary>
        /// Binds the property to the skin resource under the key, so it follows the skin of the application's
        /// SkinnedResourceDictionary as that changes.
        /// </summary>
        public static void AssignThemeResource(DependencyObject target, DependencyProperty property, string key)
        {
            BindingOperations.SetBinding(target, property, new Binding("Source")
            {
                Source = new SkinnedResourceDictionarySource(new[] { key }),
                Converter = SkinResourceConverter.Instance
            });
        }

        public static void AssignThemeResource(DependencyObject target, DependencyProperty property, ThemeKeyword keyword)
        {
            AssignThemeResource(target, property, keyword.ToString());
        }

        /// <summary>
        /// Elements of type T look their theme (generic.xaml) style up under T itself instead of under the key
        /// their base type gives them. Called from T's static constructor.
        /// </summary>
        public static void EnableThemeStyle<T>() where T : FrameworkElement
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(typeof(T)));
        }

        /// <summary>
        /// The element takes the style that the resources hold under its default style key, e.g. the theme's
        /// TreeViewItem style for a TreeViewItem subclass, which implicit styles (keyed by the exact type) pass
        /// over; without such a resource it keeps its default look.
        /// </summary>
        public static void EnableThemeStyle(this FrameworkElement element)
        {
            element.SetResourceReference(FrameworkElement.StyleProperty, element.GetValue(DefaultStyleKeyProperty));
        }

        /// <summary>
        /// The style that the application's resources (where the theme's dictionaries are merged) hold for
        /// T; null when they hold none.
        /// </summary>
        public static Style GetThemeSkinnedStyle<T>() where T : FrameworkElement
        {
            var style = Application.Current == null ? null : Application.Current.TryFindResource(typeof(T)) as System.Windows.Style;
            return style == null ? null : new Style(style);
        }
    }
}
