using System.Windows;
using System.Windows.Data;

namespace garsaNex.XamlCore.Experimental
{
    /// <summary>
    /// Interface declaration of the underlying DataObject via a binding.
    /// </summary>
    public interface IProxyBinding
    {
        /// <summary>
        /// Gets a Binding object
        /// </summary>
        Binding Binding { get; }
        /// <summary>
        /// Gets/Sets a DataObject.
        /// </summary>
        DependencyObject DataObject { get; set; }
    }
}
