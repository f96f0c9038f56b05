using System.Windows;
using garsaNex.XamlCore.Interactivity;

namespace garsaNex.XamlCore
{
    /// <summary>
    /// Activates a style's extra triggers on one element, as ControlTemplate does for a template's:
    /// the element is their data object and target.
    /// </summary>
    internal static class StyleTriggerCollectionHelper
    {
        public static void ApplyTriggers(FrameworkElement fre, StyleTriggerCollection triggers)
        {
            foreach (var trigger in triggers)
            {
                trigger.IsEnabled = true;
            }
            triggers.DataObject = fre;
            triggers.InteractivityTarget = fre;
            // Sealed last: sealing makes the bindings that need the data object and target.
            ((ISealable)triggers).Seal();
        }

        /// <summary>
        /// Disposing closes the open triggers, which undoes their setters.
        /// </summary>
        public static void UndoTriggers(FrameworkElement fre, StyleTriggerCollection triggers)
        {
            triggers.Dispose();
        }

        public static StyleTriggerCollection CloneTriggers(StyleTriggerCollection triggers)
        {
            return (StyleTriggerCollection)triggers.DeepClone();
        }
    }
}
