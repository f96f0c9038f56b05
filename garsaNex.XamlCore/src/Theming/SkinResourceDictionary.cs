using System.Windows;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// The values of one skin of a theme, such as colours and brushes, each under its resource key.
    /// </summary>
    public class SkinResourceDictionary : ResourceDictionary
    {
    }
}
