/*
 * Exposes the dark and light Metro UI singletons typed as ThemeBase; each read returns the same
 * instance.
 */
using garsaNex.XamlCore.Theming;

namespace garsaNex.Theming
{
    public static class Themes
    {
        public static ThemeBase MetroUIDark
        {
            get { return MetroUIDarkTheme.Instance; }
        }

        public static ThemeBase MetroUILight
        {
            get { return MetroUILightTheme.Instance; }
        }
    }
}
