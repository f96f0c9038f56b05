/*
 * Reads size from the rendered ActualWidth and ActualHeight and writes it to Width and Height.
 * Elements that are not FrameworkElements read as an empty size and ignore writes.
 */
using System.Windows;

namespace garsaNex.Behaviors
{
	public abstract class ResizeLayoutManager : LayoutManager
	{
		protected ResizeLayoutManager(bool useLayoutRounding) : base(useLayoutRounding)
		{
		}

		public override Size GetSize(UIElement element)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return new Size();

			return new Size(fe.ActualWidth, fe.ActualHeight);
		}

		public override void SetSize(UIElement element, Size value)
		{
			var fe = element as FrameworkElement;
			if (fe == null) return;

			fe.Width = value.Width;
			fe.Height = value.Height;
		}
	}
}
