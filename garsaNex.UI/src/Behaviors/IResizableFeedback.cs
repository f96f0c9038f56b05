using System.Windows;
using garsaNex.Behaviors.ResizableBehavior;

namespace garsaNex.Behaviors
{
    /// <summary>
    /// Implemented by a layout manager that wants to hear when a resize of one of its elements
    /// starts, moves and ends.
    /// </summary>
    public interface IResizableFeedback
    {
        void OnResizeStart(UIElement element, ResizeHandlerPart resizingPart);

        /// <summary>
        /// targetRect is the element's new box, already written through the layout manager.
        /// </summary>
        void OnResize(UIElement element, ResizeHandlerPart part, Rect targetRect);

        void OnResizeComplete(UIElement element);
    }
}
