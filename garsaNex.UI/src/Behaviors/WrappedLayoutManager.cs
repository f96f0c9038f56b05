/*
 * Adapts a LayoutManagerBindingProxy into an ILayoutManager, so position and size live in the
 * proxy's Position and Size rather than on the element. The element argument is not used for reads
 * and writes, so every element handled by one instance shares a single position and size.
 */
using System.Windows;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;

namespace garsaNex.Behaviors
{
	/// <summary>
	/// A LayoutManager that reads and writes position and size through a LayoutManagerBindingProxy
	/// and forwards drag and resize feedback to the proxy's LayoutManager.
	/// </summary>
	public class WrappedLayoutManager : ILayoutManager, IDraggableFeedback, IResizableFeedback
	{
		/// <summary>
		/// Set once in the constructor; the manager holds no other state.
		/// </summary>
		private readonly LayoutManagerBindingProxy _proxy;

		public WrappedLayoutManager(LayoutManagerBindingProxy proxy)
		{
			_proxy = proxy;
		}

		public Point GetPosition(UIElement element)
		{
			return _proxy.Position;
		}

		public Size GetSize(UIElement element)
		{
			return _proxy.Size;
		}

		public void SetPosition(UIElement element, Point value)
		{
			_proxy.Position = value;
		}

		public void SetSize(UIElement element, Size value)
		{
			_proxy.Size = value;
		}

		public void OnDragComplete(UIElement element)
		{
			// Feedback goes to whichever LayoutManager the proxy holds at the time of the call. If
			// it is replaced between a start call and a complete call, those two calls reach
			// different managers.
			_proxy.LayoutManager.As<IDraggableFeedback>().Do(m => m.OnDragComplete(element));
		}

		public void OnDragMove(UIElement element, Vector delta)
		{
			_proxy.LayoutManager.As<IDraggableFeedback>().Do(m => m.OnDragMove(element, delta));
		}

		public void OnDragStart(UIElement element)
		{
			_proxy.LayoutManager.As<IDraggableFeedback>().Do(m => m.OnDragStart(element));
		}

		public void OnResize(UIElement element, ResizableBehavior.ResizeHandlerPart part, Rect targetRect)
		{
			_proxy.LayoutManager.As<IResizableFeedback>().Do(m => m.OnResize(element, part, targetRect));
		}

		public void OnResizeComplete(UIElement element)
		{
			_proxy.LayoutManager.As<IResizableFeedback>().Do(m => m.OnResizeComplete(element));
		}

		public void OnResizeStart(UIElement element, ResizableBehavior.ResizeHandlerPart resizingPart)
		{
			_proxy.LayoutManager.As<IResizableFeedback>().Do(m => m.OnResizeStart(element, resizingPart));
		}
	}
}
