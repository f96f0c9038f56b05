using System.Collections.Generic;
using System.Windows;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Stand-in attached properties for properties known by name: one per name, whose changes go to the
    /// callback given when it was first asked for.
    /// </summary>
    public static class DependencyPropertyProxyManager
    {
        private static readonly Dictionary<string, DependencyProperty> proxies = new Dictionary<string, DependencyProperty>();
        private static readonly Dictionary<DependencyProperty, string> names = new Dictionary<DependencyProperty, string>();

        public static DependencyProperty GetDependencyProperty(string propertyName, PropertyChangedCallback callback)
        {
            DependencyProperty proxy;
            if (!proxies.TryGetValue(propertyName, out proxy))
            {
                proxy = DependencyPropertyManager.RegisterAttached(propertyName, typeof(object), typeof(DependencyPropertyProxyManager), new PropertyMetadata(null, callback));
                proxies[propertyName] = proxy;
                names[proxy] = propertyName;
            }
            return proxy;
        }

        /// <summary>
        /// The name a proxy stands for; null for any other property.
        /// </summary>
        public static string GetPropertyName(DependencyProperty property)
        {
            string name;
            return names.TryGetValue(property, out name) ? name : null;
        }
    }
}
