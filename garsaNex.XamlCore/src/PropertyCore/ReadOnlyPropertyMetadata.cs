using System.Windows;

namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// Metadata of a read-only property. WPF enforces read-only through the DependencyPropertyKey that
    /// DependencyPropertyManager.RegisterReadOnly returns: only code holding the key can set the value.
    /// </summary>
    public class ReadOnlyPropertyMetadata : PropertyMetadata
    {
        public ReadOnlyPropertyMetadata(object defaultValue) : base(defaultValue)
        {
        }
    }
}
