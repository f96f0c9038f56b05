using System.Collections.ObjectModel;

namespace garsaNex.XamlCore.Theming
{
    /// <summary>
    /// Theme resources kept together under one key of a resource dictionary; each keeps its own Key.
    /// </summary>
    public class ThemeResourceGroup : Collection<ThemeResource>
    {
    }
}
