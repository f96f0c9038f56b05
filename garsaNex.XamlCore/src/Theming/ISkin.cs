using System;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// Keyed resource store that reports which keys were added, changed or removed.
    /// </summary>
    public interface ISkin
    {
        event EventHandler<ResourcesChangedEventArgs> ResourceAdded;
        event EventHandler<ResourcesChangedEventArgs> ResourceChanged;
        event EventHandler<ResourcesChangedEventArgs> ResourceRemoved;
        object GetResourceValue(string key, object defaultValue = null);
        bool HasValue(string key);
    }
}
