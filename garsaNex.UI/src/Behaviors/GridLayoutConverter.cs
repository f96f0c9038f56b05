using System;
using System.Windows;
using System.Windows.Media;
using garsaNex.Core.Monads;


namespace garsaNex.Behaviors
{
	// Simple ILayoutConverter that snaps positions to GridStep 
	public class GridLayoutConverter : ILayoutConverter
	{
		public double GridStep { get; set; }

		public virtual Point ConvertPosition(UIElement element, Point original)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return original;

			var parent = VisualTreeHelper.GetParent(fe) as FrameworkElement;
			var parentManager = parent != null ? LayoutManager.GetManager(parent) : null;
			// With no parent manager, positions pass through unsnapped.
			if (parentManager == null) return original; // Either it's a root element, or the manager isn't yet set.

			// GridStep must be nonzero, because 0 yields NaN. With step 10, X = 37 gives 40.
			// Math.Round rounds halves to even, so 25 gives 20 but 35 gives 40.
			original.X = Math.Round(original.X / GridStep)*GridStep;
			original.Y = Math.Round(original.Y / GridStep)*GridStep;

			return original;
		}

		public virtual Size ConvertSize(UIElement element, Size original)
		{
			// This converter can't change items sizes
			return original;
		}
	}
}
