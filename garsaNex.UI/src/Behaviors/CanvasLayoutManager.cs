/*
 * Keeps an element's position in the Canvas.Left and Canvas.Top attached properties, and inherits
 * size handling from ResizeLayoutManager. The two shared instances differ only in whether written
 * coordinates are layout-rounded, and the protected constructor leaves callers to use them.
 */
using System.Windows;
using System.Windows.Controls;

namespace garsaNex.Behaviors
{
	// A layout manager that is based on Left/Top attached property of Canvas
	public class CanvasLayoutManager : ResizeLayoutManager
	{
		static CanvasLayoutManager()
		{
			Instance = new CanvasLayoutManager(false);
			LayoutRoundingInstance = new CanvasLayoutManager(true);
		}

		public static CanvasLayoutManager Instance { get; private set; }
		public static CanvasLayoutManager LayoutRoundingInstance { get; private set; }

		protected CanvasLayoutManager(bool useLayoutRounding) : base(useLayoutRounding)
		{
		}

		public override Point GetPosition(UIElement element)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return new Point();

			// An element never placed on a Canvas has NaN here, which is reported as 0, so it
			// reads as (0, 0).
			return new Point(ReplaceNaN(Canvas.GetLeft(fe)), ReplaceNaN(Canvas.GetTop(fe)));
		}

		public override void SetPosition(UIElement element, Point value)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return;

			// Canvas.Left or Canvas.Top == Double.NaN throws an exception since Silverlight 5
			Canvas.SetLeft(fe, ApplyRounding(ReplaceNaN(value.X)));
			Canvas.SetTop(fe, ApplyRounding(ReplaceNaN(value.Y)));
		}


		private static double ReplaceNaN(double source)
		{
			return double.IsNaN(source) ? 0 : source;
		}
	}
}
