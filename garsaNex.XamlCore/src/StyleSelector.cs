/*
 * Base style selector whose default choice for any item is no style.
 */
using System.Windows;

namespace garsaNex.XamlCore
{
    public class StyleSelector
    {
        public virtual Style SelectStyle(object item, DependencyObject container)
        {
            return null;
        }
    }
}
