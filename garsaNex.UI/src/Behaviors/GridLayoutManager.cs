/*
 * Stores an element's position in the Left and Top of its Margin, and inherits size handling from
 * ResizeLayoutManager. The two shared instances differ only in the rounding flag they pass to the
 * base.
 */
using System.Windows;

namespace garsaNex.Behaviors
{
	// A LayoutManager that uses Margin as Position property
	public class GridLayoutManager : ResizeLayoutManager
	{
		static GridLayoutManager()
		{
			Instance = new GridLayoutManager(false);
			LayoutRoundingInstance = new GridLayoutManager(true);
		}

		public static GridLayoutManager Instance { get; private set; }
		public static GridLayoutManager LayoutRoundingInstance { get; private set; }

		protected GridLayoutManager(bool useLayoutRounding) : base(useLayoutRounding)
		{
		}

		public override Point GetPosition(UIElement element)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return new Point();

			return new Point(fe.Margin.Left, fe.Margin.Top);
		}

		public override void SetPosition(UIElement element, Point value)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return;

			// Writing replaces the whole Margin, so Right and Bottom become 0: setting (15, 20)
			// gives a Margin of 15,20,0,0.
			fe.Margin = new Thickness(value.X, value.Y, 0, 0);
		}
	}
}
