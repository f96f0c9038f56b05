using System.Windows;
using System.Windows.Media;
using garsaNex.Core.Monads;


namespace garsaNex.Behaviors
{
	// Simple ILayoutConverter that docks an element to the edges of its parent:
	// position: within DockThickness of an edge, the element snaps to that edge
	// size: change nothing
	public class DockLayoutConverter : ILayoutConverter
	{
		public Thickness DockThickness { get; set; }

		public virtual Point ConvertPosition(UIElement element, Point original)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return original;

			var parent = VisualTreeHelper.GetParent(fe) as FrameworkElement;
			var parentManager = parent != null ? LayoutManager.GetManager(parent) : null;
			if (parentManager == null) return original; // Either it's a root element, or the manager isn't yet set.

			// The size comes from the parent's manager, not from the element's own manager.
			var fesize = parentManager.GetSize(element);

			// Any X up to DockThickness.Left snaps to 0, negative values included.
			if (original.X <= DockThickness.Left) original.X = 0;
			// Example: parent width 500, element width 100, Right 10. X = 395 gives 495 >= 490, so
			// X becomes 400. This runs after the left check, so it wins when both match.
			if (original.X + fesize.Width >= parent.ActualWidth - DockThickness.Right) original.X = parent.ActualWidth - fesize.Width;

			if (original.Y <= DockThickness.Top) original.Y = 0;
			if (original.Y + fesize.Height >= parent.ActualHeight - DockThickness.Bottom) original.Y = parent.ActualHeight - fesize.Height;

			return original;
		}

		public virtual Size ConvertSize(UIElement element, Size original)
		{
			// This converter can't change items sizes
			return original;
		}
	}
}
