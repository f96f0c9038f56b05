/*
 * Singleton light theme on the Metro UI theme and light skin dictionaries that can also take theme
 * resources at run time. A skin comes in as XAML text or as a ResourceDictionary. The text form is
 * loaded into a dictionary first, so both paths end in one loop that passes each string-keyed
 * entry to AddThemeResource.
 */
using System;
using System.Windows;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Theming;

namespace garsaNex.Theming
{
    public sealed class MetroUILightTheme : SkinnedTheme<MetroUIThemeDictionary, MetroUILightSkinDictionary>
    {
        /// <summary>
        /// Created on the first read of Instance; only one instance is built even under concurrent
        /// first access.
        /// </summary>
        private static readonly Lazy<MetroUILightTheme> _instance = new Lazy<MetroUILightTheme>(() => new MetroUILightTheme());

        private MetroUILightTheme()
        {
        }

        public override string Name
        {
            get { return "Metro UI Light"; }
        }

        public static MetroUILightTheme Instance
        {
            get { return _instance.Value; }
        }

        public void LoadSkin(string skinContent)
        {
            LoadSkin(XamlUtil.Load<ResourceDictionary>(skinContent));
        }

        public void LoadSkin(ResourceDictionary resourceDictionary)
        {
            foreach (ResourceDictionary dict in UIHelper.EnumerateDictionaries(resourceDictionary))
            {
                foreach (var key in dict.Keys)
                {
                    // Entries whose keys are not strings are skipped entirely.
                    if (key is string)
                    {
                        var value = dict[key];
                        var group = value as ThemeResourceGroup;
                        // A group is unpacked so each member is added on its own, and the group's
                        // dictionary key is not used.
                        if (group != null)
                        {
                            foreach (ThemeResource res in group)
                            {
                                AddThemeResource(res);
                            }
                        }
                        else
                        {
                            // A ThemeResource keeps its own Key. Any other value is wrapped under
                            // the entry's key, so key "Accent" holding a brush gives Key "Accent"
                            // with that brush as Value.
                            var themeResource = value as ThemeResource ??
                                new ThemeResource { Key = (string)key, Value = value };
                            AddThemeResource(themeResource);
                        }
                    }
                }
            }
        }
    }
}
