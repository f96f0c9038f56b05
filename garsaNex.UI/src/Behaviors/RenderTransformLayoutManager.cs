/*
 * Moves an element visually through one TranslateTransform during a drag or resize, and commits
 * the final offset to the wrapped LayoutManager when the gesture ends. A start call must come
 * before the complete call, because it records the element and attaches the transform. The
 * transform and element fields are shared across calls, so a new start overwrites them.
 */
using System.Windows;
using System.Windows.Media;
using garsaNex.XamlCore;

namespace garsaNex.Behaviors
{
	// A LayoutManager that moves elements through a RenderTransform while they are dragged or resized.
	public class RenderTransformLayoutManager : ResizeLayoutManager, IDraggableFeedback, IResizableFeedback
	{
		private readonly TranslateTransform transform = new TranslateTransform();
		private UIElement draggedElement;
		public LayoutManager LayoutManager { get; set; }

		public RenderTransformLayoutManager(bool useLayoutRounding) : base(useLayoutRounding)
		{
		}

		public override Point GetPosition(UIElement element)
		{
			return this.LayoutManager.GetPosition(element);
		}

		public override void SetPosition(UIElement element, Point value)
		{
			MoveTransform(value);
		}

		private void MoveTransform(Point value)
		{
			transform.X = value.X;
			transform.Y = value.Y;
		}

		public void OnDragComplete(UIElement element)
		{
			ResetTransform(element);
		}

		private void ResetTransform(UIElement element)
		{
			// Transforming the origin yields the transform's (X, Y). An element that starts at
			// (30, 40) and is moved to (50, 60) ends with (50, 60) in the inner manager.
			LayoutManager.SetPosition(element, transform.Transform(new Point()));
			this.draggedElement.RenderTransform = null;
			draggedElement = null;
		}

		public void OnDragMove(UIElement element, Vector delta)
		{
		}

		public void OnDragStart(UIElement element)
		{
			InitTransform(element);
		}

		private void InitTransform(UIElement element)
		{
			draggedElement = element;
			Point pos = this.LayoutManager.GetPosition(element);
			transform.X = pos.X;
			transform.Y = pos.Y;
			// The inner position is zeroed so that the transform alone carries the offset. Until
			// the gesture completes, GetPosition therefore reports (0, 0).
			LayoutManager.SetPosition(element, new Point());
			this.draggedElement.RenderTransform = transform;
		}


		public void OnResize(UIElement element, ResizableBehavior.ResizeHandlerPart part, Rect targetRect)
		{
			MoveTransform(targetRect.GetTopLeft());
		}

		public void OnResizeComplete(UIElement element)
		{
			ResetTransform(element);
		}


		public void OnResizeStart(UIElement element, ResizableBehavior.ResizeHandlerPart resizingPart)
		{
			InitTransform(element);
		}
	}
}
