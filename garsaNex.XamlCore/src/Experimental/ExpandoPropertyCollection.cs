using System.Collections.ObjectModel;

namespace garsaNex.XamlCore.Experimental
{
    /// <summary>
    /// The properties of an expando bag.
    /// </summary>
    public class ExpandoPropertyCollection : Collection<ExpandoProperty>
    {
    }
}
