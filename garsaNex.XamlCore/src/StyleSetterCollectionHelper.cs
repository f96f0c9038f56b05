using System.Windows;
using garsaNex.XamlCore.Interactivity;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Applies a style's extra setters to one element: the element is their data object and target.
    /// </summary>
    internal static class StyleSetterCollectionHelper
    {
        public static void ApplySetters(FrameworkElement fre, StyleSetterCollection setters)
        {
            setters.DataObject = fre;
            setters.InteractivityTarget = fre;
            // Sealed once data object and target are set, as the bindings made on sealing need them.
            ((ISealable)setters).Seal();
            foreach (var setter in setters)
            {
                setter.Apply();
            }
        }

        public static void UndoSetters(FrameworkElement fre, StyleSetterCollection setters)
        {
            foreach (var setter in setters)
            {
                setter.Undo();
            }
            setters.Dispose();
        }

        public static StyleSetterCollection CloneSetters(StyleSetterCollection setters)
        {
            return (StyleSetterCollection)setters.DeepClone();
        }
    }
}
