using System.Windows;

namespace garsaNex.XamlCore.PropertyCore
{
    /// <summary>
    /// The key of a read-only property registered through DPM; it stands for WPF's DependencyPropertyKey,
    /// to which it converts, so SetValue(key, value) sets the property.
    /// </summary>
    public sealed class DependencyPropertyKeyXm
    {
        private readonly DependencyPropertyKey key;

        internal DependencyPropertyKeyXm(DependencyPropertyKey key)
        {
            this.key = key;
        }

        public DependencyProperty DependencyProperty
        {
            get { return key.DependencyProperty; }
        }

        public static implicit operator DependencyPropertyKey(DependencyPropertyKeyXm key)
        {
            return key.key;
        }
    }
}
