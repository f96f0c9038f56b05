/*
 * Presents several skins as one read-only skin. Lookups ask the skins in list order, and the first
 * one that has a usable value wins. The constructor subscribes to every inner skin's events and
 * re-raises them with the merged skin as sender. Added and removed notifications are downgraded to
 * ResourceChanged when another skin still supplies the key, so the merged view never reports a key
 * as new or gone while it remains resolvable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// Read-only merged skin object
    /// </summary>
    public class MergedSkin : ISkin
    {
        readonly List<ISkin> skinList;

        public MergedSkin(IEnumerable<ISkin> skins)
        {
            skinList = skins.ToList();
            foreach (ISkin skin in skinList)
            {
                skin.ResourceAdded += SkinOnResourceAdded;
                skin.ResourceRemoved += SkinOnResourceRemoved;
                skin.ResourceChanged += SkinOnResourceChanged;
            }
        }

        void SkinOnResourceChanged(object sender, ResourcesChangedEventArgs e)
        {
            OnResourceChanged(e);
        }

        void SkinOnResourceRemoved(object sender, ResourcesChangedEventArgs e)
        {
            // By the time this runs, the sending skin no longer holds the key, so HasValue only
            // sees the keys left in the other skins.
            if (!HasValue(e.Key))
                OnResourceRemoved(e);
            else
                OnResourceChanged(e);
        }

        void SkinOnResourceAdded(object sender, ResourcesChangedEventArgs e)
        {
            var skin = sender.DirectCast<ISkin>();

            // The sender is excluded because it already holds the new key. If any other skin has
            // it too, the merged key existed before, so this counts as a change.
            if (!skinList.Where(s => s != skin).Any(s => s.HasValue(e.Key)))
                OnResourceAdded(e);
            else
                OnResourceChanged(e);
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

        #region ISkin

        public object GetResourceValue(string key, object defaultValue = null)
        {
            // A value equal to defaultValue counts as absent, so the search moves on to the next
            // skin. Example: with default null, skin A returning null and skin B returning Red
            // gives Red; if no skin differs from the default, defaultValue is returned.
            return skinList.Select(s => s.GetResourceValue(key, defaultValue)).Where(v => !Equals(v, defaultValue)).DefaultIfEmpty(defaultValue).First();
        }

        public bool HasValue(string key)
        {
            return skinList.Any(s => s.HasValue(key));
        }


        public event EventHandler<ResourcesChangedEventArgs> ResourceAdded;
        public event EventHandler<ResourcesChangedEventArgs> ResourceChanged;
        public event EventHandler<ResourcesChangedEventArgs> ResourceRemoved;

        #endregion
    }
}
