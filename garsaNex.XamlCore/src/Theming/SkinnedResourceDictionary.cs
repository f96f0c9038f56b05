/*
 * An application-wide resource dictionary that holds the active Skin. Its constructor records the
 * single instance in the static Instance property that SkinResourceConverter reads. Setting Skin
 * runs OnSkinPropertyChanged, which swaps in a key-to-ThemeResource snapshot of the new skin and
 * then asks each live registered SkinnedResourceDictionarySource to update. GetValueOrDefault
 * answers lookups from that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore.Extensions;

namespace garsaNex.XamlCore.Theming
{
    public class SkinnedResourceDictionary : ResourceDictionary
    {
        // Attached: WPF's ResourceDictionary is no DependencyObject, so the values live in its store.
        public static readonly DependencyProperty SkinProperty = DependencyPropertyManager.RegisterAttached(
            "Skin", typeof(Skin), typeof(SkinnedResourceDictionary),
            new PropertyMetadata(null, OnSkinPropertyChanged));

        public static readonly DependencyProperty SkinNameProperty = DependencyPropertyManager.RegisterAttached(
            "SkinName", typeof(string), typeof(SkinnedResourceDictionary),
            new PropertyMetadata(null, OnSkinNamePropertyChanged));

        /// <summary>
        /// The snapshot of the current skin's resources, keyed by resource Key; it is null while no
        /// skin is set.
        /// </summary>
        Dictionary<string, ThemeResource> skinResourceDict;

        public SkinnedResourceDictionary()
        {
            // Outside design mode, a second instance throws. In design mode, each new instance
            // simply replaces Instance.
            if (Instance != null && !UIHelper.IsInDesignMode)
            {
                throw new InvalidOperationException("Only one instance of SkinnedResourceDictionary is allowed per Application");
            }
            Instance = this;
        }

        static void OnSkinNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public string SkinName
        {
            get { return (string)this.GetValue(SkinNameProperty); }
            set { this.SetValue(SkinNameProperty, value); }
        }

        public Skin Skin
        {
            get { return (Skin)this.GetValue(SkinProperty); }
            set { this.SetValue(SkinProperty, value); }
        }

        internal static SkinnedResourceDictionary Instance { get; private set; }

        static void OnSkinPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback receives the attached-value store object, so GetOwner maps it back to
            // the dictionary it belongs to.
            var src = (SkinnedResourceDictionary)AttachedValueStore.GetOwner(d);
            var oldSkin = (Skin)e.OldValue;
            var newSkin = (Skin)e.NewValue;
            if (oldSkin != null)
            {
                src.skinResourceDict = null;
                oldSkin.ItemAdded -= src.OnSkinResourceAdded;
            }

            if (newSkin != null)
            {
                // ToDictionary throws ArgumentException if the new skin holds two resources with
                // the same Key.
                src.skinResourceDict = newSkin.ToDictionary(r => r.Key);
                newSkin.ItemAdded += src.OnSkinResourceAdded;
            }

            // The refresh runs after the snapshot swap so sources read the new skin. References
            // whose targets were collected are skipped.
            foreach (var weakReference in sources.Where(weakReference => weakReference.IsAlive))
            {
                ((SkinnedResourceDictionarySource)weakReference.Target).UpdateResource();
            }
        }

        /// <summary>
        /// Weak references to SkinnedResourceDictionarySource objects; each live target is cast to
        /// that type and refreshed on a skin change.
        /// </summary>
        internal static List<WeakReference> sources = new List<WeakReference>();
        static readonly ThemeResource DummyResource = new ThemeResource();

        public object GetValueOrDefault(string key, object defaultValue)
        {
            if (skinResourceDict == null)
                return defaultValue;

            // Wrapping the default in a ThemeResource lets .Value be read on both paths: a missing
            // key yields defaultValue, while a stored resource returns its own Value, even if that
            // is null.
            return skinResourceDict.GetValueOrDefault(key, new ThemeResource{Value = defaultValue}).Value;
        }

        void OnSkinResourceAdded(ThemeResource themeResource)
        {
        }
    }
}
