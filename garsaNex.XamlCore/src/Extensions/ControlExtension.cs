/*
 * Adds a CornerRadius attached property that any UIElement can carry, and an extension method that
 * switches a control's visual state.
 */
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.XamlCore.Extensions
{
    public static class ControlExtension
    {
        /// <summary>
        /// The default is default(CornerRadius), with all four corners zero, until a value is set.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyPropertyManager.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ControlExtension), new PropertyMetadata(default(CornerRadius)));

        public static void SetCornerRadius(UIElement element, CornerRadius value)
        {
            element.SetValue(CornerRadiusProperty, value);
        }

        public static CornerRadius GetCornerRadius(UIElement element)
        {
            return (CornerRadius)element.GetValue(CornerRadiusProperty);
        }

        /// <summary>
        /// Moves the control to the visual state of its template, with transitions.
        /// </summary>
        public static void SetVisualState(this Control control, string stateName)
        {
            // The bool that GoToState returns, false when no such state is found, is discarded.
            VisualStateManager.GoToState(control, stateName, true);
        }
    }
}
