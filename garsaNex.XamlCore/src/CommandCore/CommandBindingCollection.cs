using System.Collections.ObjectModel;

namespace garsaNex.XamlCore.CommandCore
{
    /// <summary>
    /// The command bindings of an element.
    /// </summary>
    public class CommandBindingCollection : Collection<CommandBinding>
    {
    }
}
