using System.Windows;

namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// Delegate for a CoerceValue method
    /// </summary>
    public delegate object CoerceValueCallback(DependencyObject d, object baseValue);
}
