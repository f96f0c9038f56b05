using System.Windows;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// The resources of a theme that its skins share, such as styles and templates.
    /// </summary>
    public class ThemeResourceDictionary : ResourceDictionary
    {
    }
}
