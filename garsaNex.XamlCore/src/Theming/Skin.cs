/*
 * A collection of ThemeResource items that also acts as an ISkin. The add and remove overrides
 * keep a key-to-value dictionary in step with the items and listen to each item's PropertyChanged.
 * Each ISkin event is raised only after the dictionary is updated, so handlers that call HasValue
 * or GetResourceValue see the new state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using garsaNex.Core.Collections;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Theming
{
    public class Skin : EventCollection<ThemeResource>, ISkin
    {
        public string Name { get; set; }

        protected override void OnObjectAdded(ThemeResource value)
        {
            base.OnObjectAdded(value);

            // The indexer overwrites, so with duplicate keys the last added value wins, and
            // removing either item drops the key entirely.
            skinResourceDict[value.Key] = value.Value;
            OnResourceAdded(new ResourcesChangedEventArgs(value.Key));

            value.PropertyChanged += OnResourceChanged;
        }

        /// <summary>
        /// Any property change on a resource, whichever property it is, re-reads its Value into the
        /// dictionary and raises ResourceChanged for its key.
        /// </summary>
        void OnResourceChanged(object sender, PropertyChangedEventArgs e)
        {
            var themeResource = sender.DirectCast<ThemeResource>();
            skinResourceDict[themeResource.Key] = themeResource.Value;
            OnResourceChanged(new ResourcesChangedEventArgs(themeResource.Key));
        }

        protected override void OnObjectRemoved(ThemeResource value)
        {
            base.OnObjectRemoved(value);

            // Detaching here stops a removed resource from writing back into the dictionary.
            value.PropertyChanged -= OnResourceChanged;
            skinResourceDict.Remove(value.Key);
            OnResourceRemoved(new ResourcesChangedEventArgs(value.Key));
        }

        protected virtual void OnResourceAdded(ResourcesChangedEventArgs e)
        {
            var h = ResourceAdded;

            if (h != null)
                h(this, e);
        }

        protected virtual void OnResourceChanged(ResourcesChangedEventArgs e)
        {
            var h = ResourceChanged;

            if (h != null)
                h(this, e);
        }

        protected virtual void OnResourceRemoved(ResourcesChangedEventArgs e)
        {
            var h = ResourceRemoved;

            if (h != null)
                h(this, e);
        }

        public object GetResourceValue(string key, object defaultValue = null)
        {
            return skinResourceDict.GetValueOrDefault(key, defaultValue);
        }

        public bool HasValue(string key)
        {
            return skinResourceDict.ContainsKey(key);
        }

        #region Skin

        public event EventHandler<ResourcesChangedEventArgs> ResourceAdded;
        public event EventHandler<ResourcesChangedEventArgs> ResourceChanged;
        public event EventHandler<ResourcesChangedEventArgs> ResourceRemoved;

        readonly Dictionary<string, object> skinResourceDict = new Dictionary<string, object>();

        #endregion
    }
}
