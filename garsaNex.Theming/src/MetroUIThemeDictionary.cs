/*
 * Empty ThemeResourceDictionary type used as the theme dictionary by both Metro UI themes.
 */
using garsaNex.XamlCore.Theming;

namespace garsaNex.Theming
{
    public sealed class MetroUIThemeDictionary : ThemeResourceDictionary
    {
        public MetroUIThemeDictionary()
        {
        }
    }
}
