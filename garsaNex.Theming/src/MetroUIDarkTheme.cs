/*
 * Singleton dark theme that pairs the Metro UI theme dictionary with the dark skin dictionary.
 */
using System;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Theming;

namespace garsaNex.Theming
{
    public sealed class MetroUIDarkTheme : SkinnedTheme<MetroUIThemeDictionary, MetroUIDarkSkinDictionary>
    {
        /// <summary>
        /// Created on the first read of Instance; Lazy's default mode builds only one instance even
        /// under concurrent first access.
        /// </summary>
        private static readonly Lazy<MetroUIDarkTheme> _instance = new Lazy<MetroUIDarkTheme>(() => new MetroUIDarkTheme());

        private MetroUIDarkTheme()
        {
        }

        public override string Name
        {
            get { return "Metro UI Dark"; }
        }

        public static MetroUIDarkTheme Instance
        {
            get { return _instance.Value; }
        }
    }
}
