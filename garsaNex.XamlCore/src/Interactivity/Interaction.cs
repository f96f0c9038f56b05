/*
 * Registers one attached property whose value is itself a DependencyProperty, with plain get and
 * set accessors over it.
 */
using System.Windows;

namespace garsaNex.XamlCore.Interactivity
{
    /// <summary>
    /// Attached interactivity values; Property names the dependency property a timeline is about.
    /// </summary>
    public static class Interaction
    {
        /// <summary>
        /// The default is null, so an element never marked reads null.
        /// </summary>
        public static readonly DependencyProperty PropertyProperty = DependencyPropertyManager.RegisterAttached(
            "Property", typeof(DependencyProperty), typeof(Interaction), new PropertyMetadata(null));

        public static DependencyProperty GetProperty(DependencyObject element)
        {
            return (DependencyProperty)element.GetValue(PropertyProperty);
        }

        public static void SetProperty(DependencyObject element, DependencyProperty value)
        {
            element.SetValue(PropertyProperty, value);
        }
    }
}
