/*
 * Carries the key of the skin resource that was added, changed or removed.
 */
using System;

namespace garsaNex.XamlCore.Theming
{
    public class ResourcesChangedEventArgs : EventArgs
    {
        public readonly string Key;

        public ResourcesChangedEventArgs(string key)
        {
            Key = key;
        }
    }
}
