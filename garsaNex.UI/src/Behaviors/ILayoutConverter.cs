using System.Windows;

namespace garsaNex.Behaviors
{
    /// <summary>
    /// Adjusts a position or size before a layout manager writes it (snapping, docking).
    /// </summary>
    public interface ILayoutConverter
    {
        Point ConvertPosition(UIElement element, Point original);

        Size ConvertSize(UIElement element, Size original);
    }
}
