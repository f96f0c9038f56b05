using System.Windows;

namespace garsaNex.Behaviors
{
    /// <summary>
    /// Implemented by a layout manager that wants to hear when a drag of one of its elements starts,
    /// moves and ends.
    /// </summary>
    public interface IDraggableFeedback
    {
        void OnDragStart(UIElement element);

        /// <summary>
        /// delta is the offset from where the drag started.
        /// </summary>
        void OnDragMove(UIElement element, Vector delta);

        void OnDragComplete(UIElement element);
    }
}
