using System.Windows;

namespace garsaNex.Behaviors
{
    /// <summary>
    /// Reads and writes the position and size of an element, each implementation in its own way
    /// (Canvas.Left/Top, Margin, a render transform, a binding proxy).
    /// </summary>
    public interface ILayoutManager
    {
        Point GetPosition(UIElement element);

        Size GetSize(UIElement element);

        void SetPosition(UIElement element, Point value);

        void SetSize(UIElement element, Size value);
    }
}
