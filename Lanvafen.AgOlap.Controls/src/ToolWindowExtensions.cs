/*
 * Defines an attached Id property that tags any WPF element with a ToolWindowId; an element that
 * was never tagged reads as ToolWindowId.Undefined.
 */
using System.Windows;

namespace Lanvafen.AgOlap.Controls
{
    public static class ToolWindowExtensions
    {
        /// <summary>
        /// Идентификатор окна
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached("Id",
            typeof (ToolWindowId),
            typeof (ToolWindowExtensions),
            new PropertyMetadata(ToolWindowId.Undefined));

        public static void SetId(DependencyObject element, ToolWindowId value)
        {
            element.SetValue(IdProperty, value);
        }

        public static ToolWindowId GetId(DependencyObject element)
        {
            // The cast relies on the property being registered with the ToolWindowId type and an
            // Undefined default.
            return (ToolWindowId) element.GetValue(IdProperty);
        }
    }
}
