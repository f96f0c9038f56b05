/*
 * Exposes two shared themes, each built by passing garsaNex's MetroUI light or dark theme to the
 * LanvafenTheme base constructor, and created only on the first read of its property.
 */
using System;
using garsaNex.Theming;

namespace Lanvafen.AgOlap.Themes
{
    internal class LanvafenMetroLightTheme : LanvafenTheme
    {
        public LanvafenMetroLightTheme()
            : base(garsaNex.Theming.Themes.MetroUILight)
        {
        }
    }

    internal class LanvafenMetroDarkTheme : LanvafenTheme
    {
        public LanvafenMetroDarkTheme()
            : base(garsaNex.Theming.Themes.MetroUIDark)
        {
        }
    }

    public static class LanvafenThemes
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads build one instance, and
        /// every later read returns that same object.
        /// </summary>
        private static readonly Lazy<LanvafenTheme> MetroLightLazy = new Lazy<LanvafenTheme>(() => { return new LanvafenMetroLightTheme(); });
        private static readonly Lazy<LanvafenTheme> MetroDarkLazy = new Lazy<LanvafenTheme>(() => { return new LanvafenMetroDarkTheme(); });
        public static LanvafenTheme MetroLight { get { return MetroLightLazy.Value; } }
        public static LanvafenTheme MetroDark { get { return MetroDarkLazy.Value; } }
    }
}
