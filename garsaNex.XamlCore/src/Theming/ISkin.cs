using System;
using System.Windows;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// Describes a theme.
    /// Keyed resource store that reports which keys were added, changed or removed.
    /// </summary>
    public interface ISkin
    {
        /// <summary>
        /// Whether the specified key exists.
        /// </summary>
        /// <param name="key">Look up key.</param>
        /// <returns></returns>
        bool HasValue(string key);
        /// <summary>
        /// Gets the value that matches the specified key.
        /// </summary>
        /// <param name="key">Look up key</param>
        /// <param name="defaultValue">A default value in case the key is not pesent.</param>
        /// <returns></returns>
        object GetResourceValue(string key, object defaultValue = null);
        /// <summary>
        /// Raises when a new resource was added.
        /// </summary>
        event EventHandler<ResourcesChangedEventArgs> ResourceAdded;
        /// <summary>
        /// Raises when a resource was changed.
        /// </summary>
        event EventHandler<ResourcesChangedEventArgs> ResourceChanged;
        /// <summary>
        /// Raises when a resource was removed.
        /// </summary>
        event EventHandler<ResourcesChangedEventArgs> ResourceRemoved;
    }
}
