/*
 * Lets a handler element resize another element by dragging with the mouse. Attached properties on
 * the handler name the target and the edge or corner it drags, and setting ResizeTarget hooks the
 * handler's mouse events. A left-button press calls StartResizing, which reads the target's
 * rectangle from its layout manager, precomputes bounds for the drag offset and captures the
 * mouse. Each mouse move then clamps the offset and writes a new position and size back through
 * the manager, and button up calls CompleteResizing. All drag state is static, so only one resize
 * runs at a time, and a manager implementing IResizableFeedback is told of each stage.
 */
using System;
using System.Windows;
using System.Windows.Input;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Input;
using garsaNex.XamlCore.Primitives;
using Mouse = garsaNex.XamlCore.Input.Mouse;

namespace garsaNex.Behaviors.ResizableBehavior
{
	public static class ResizableBehavior
	{
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyPropertyManager.RegisterAttached("IsEnabled", typeof(bool), typeof(ResizableBehavior), new PropertyMetadata(false));

		public static readonly DependencyProperty ResizeTargetProperty =
			DependencyPropertyManager.RegisterAttached("ResizeTarget", typeof(UIElement), typeof(ResizableBehavior), new PropertyMetadata(null, OnResizeTargetPropertyChanged));

		public static readonly DependencyProperty ResizeHandlerPartProperty =
			DependencyPropertyManager.RegisterAttached("ResizeHandlerPart", typeof(ResizeHandlerPart), typeof(ResizableBehavior), new PropertyMetadata(ResizeHandlerPart.Undefined, OnResizeHandlerPartPropertyChanged));

		public static readonly DependencyProperty AllowResizePartProperty =
			DependencyPropertyManager.RegisterAttached("AllowResizePart", typeof(ResizeHandlerPart), typeof(ResizableBehavior), new PropertyMetadata(ResizeHandlerPart.Left | ResizeHandlerPart.Top | ResizeHandlerPart.Right | ResizeHandlerPart.Bottom));

		public static readonly DependencyProperty MinWidthProperty =
			DependencyPropertyManager.RegisterAttached("MinWidth", typeof(double?), typeof(ResizableBehavior), new PropertyMetadata(null, OnMinWidthChanged));

		public static readonly DependencyProperty MinHeightProperty =
			DependencyPropertyManager.RegisterAttached("MinHeight", typeof(double?), typeof(ResizableBehavior), new PropertyMetadata(null));

		public static readonly DependencyProperty MaxWidthProperty =
			DependencyPropertyManager.RegisterAttached("MaxWidth", typeof(double?), typeof(ResizableBehavior), new PropertyMetadata(null));

		public static readonly DependencyProperty MaxHeightProperty =
			DependencyPropertyManager.RegisterAttached("MaxHeight", typeof(double?), typeof(ResizableBehavior), new PropertyMetadata(null));


		/// <summary>
		/// True only between a successful mouse capture in StartResizing and CompleteResizing.
		/// </summary>
		public static bool IsResizing { get; private set; }
		/// <summary>
		/// The target's position and size when the drag began. Every move recomputes edges from
		/// this rectangle and not from the previous step.
		/// </summary>
		private static Rect initialRect;
		private static ResizeHandlerPart resizingPart;
		private static Point startResizePoint;
		private static UIElement targetElement;
		private static Rect targetRect;
		/// <summary>
		/// The drag offset bounds are fixed once in StartResizing from the size limits, so moves
		/// only need to clamp against them.
		/// </summary>
		private static double minDx;
		private static double maxDx;
		private static double minDy;
		private static double maxDy;
		/// <summary>
		/// Cleared at the start of StartResizing. A feedback manager can set it through
		/// CancelResizing during OnResizeStart to stop capture.
		/// </summary>
		private static bool cancelResizing;

		/// <summary>
		/// This flag is only read in StartResizing right after OnResizeStart. Calling it at any
		/// other time does not stop a resize that is already running.
		/// </summary>
		public static void CancelResizing()
		{
			cancelResizing = true;
		}

		/// <summary>
		/// Does nothing unless a resize is active. Otherwise it notifies the feedback manager
		/// first, then clears the flag and releases the mouse.
		/// </summary>
		public static void CompleteResizing()
		{
			if (!IsResizing)
				return;

			var mgr = GetLayoutManager(targetElement);
			var rfb = mgr as IResizableFeedback;
			if (rfb != null)
				rfb.OnResizeComplete(targetElement);
			IsResizing = false; // LayoutManager may change this value. For example, some layout managers can change resizable element to absolute panel that will interrupt resize process.
			Mouse.Release();
		}

		public static ResizeHandlerPart GetAllowResizePart(UIElement element)
		{
			return (ResizeHandlerPart)element.GetValue(AllowResizePartProperty);
		}

		public static bool GetIsEnabled(UIElement element)
		{
			return (bool)element.GetValue(IsEnabledProperty);
		}

		public static double? GetMaxHeight(UIElement element)
		{
			return (double?)element.GetValue(MaxHeightProperty);
		}

		public static double? GetMaxWidth(UIElement element)
		{
			return (double?)element.GetValue(MaxWidthProperty);
		}

		public static double? GetMinHeight(UIElement element)
		{
			return (double?)element.GetValue(MinHeightProperty);
		}

		public static double? GetMinWidth(UIElement element)
		{
			return (double?)element.GetValue(MinWidthProperty);
		}

		public static ResizeHandlerPart GetResizeHandlerPart(UIElement element)
		{
			return (ResizeHandlerPart)element.GetValue(ResizeHandlerPartProperty);
		}

		public static UIElement GetResizeTarget(UIElement element)
		{
			return (UIElement)element.GetValue(ResizeTargetProperty);
		}

		public static void SetAllowResizePart(UIElement element, ResizeHandlerPart value)
		{
			element.SetValue(AllowResizePartProperty, value);
		}

		public static void SetIsEnabled(UIElement element, bool value)
		{
			element.SetValue(IsEnabledProperty, value);
		}

		public static void SetMaxHeight(UIElement element, double? value)
		{
			element.SetValue(MaxHeightProperty, value);
		}

		public static void SetMaxWidth(UIElement element, double? value)
		{
			element.SetValue(MaxWidthProperty, value);
		}

		public static void SetMinHeight(UIElement element, double? value)
		{
			element.SetValue(MinHeightProperty, value);
		}

		public static void SetMinWidth(UIElement element, double? value)
		{
			element.SetValue(MinWidthProperty, value);
		}

		public static void SetResizeHandlerPart(UIElement element, ResizeHandlerPart value)
		{
			element.SetValue(ResizeHandlerPartProperty, value);
		}

		public static void SetResizeTarget(UIElement element, UIElement value)
		{
			element.SetValue(ResizeTargetProperty, value);
		}

		public static void StartResizing(UIElement resizeTarget, UIElement resizeHandler, ResizeHandlerPart part)
		{
			resizingPart = part;
			targetElement = resizeTarget;
			var mgr = GetLayoutManager(targetElement);

			// Without a manager the drag does not start. resizingPart and targetElement have
			// already been overwritten, but IsResizing is left as it was.
			if (mgr == null)
				return;

			cancelResizing = false;
			startResizePoint = Mouse.HostPoint;
			initialRect = new Rect(mgr.GetPosition(targetElement), mgr.GetSize(targetElement));
			// The attached override wins when it is not null; otherwise the target's own
			// FrameworkElement limit applies.
			var minWidth = GetMinWidth(targetElement) ?? (double)targetElement.GetValue(FrameworkElement.MinWidthProperty);
			var maxWidth = GetMaxWidth(targetElement) ?? (double)targetElement.GetValue(FrameworkElement.MaxWidthProperty);
			var minHeight = GetMinHeight(targetElement) ?? (double)targetElement.GetValue(FrameworkElement.MinHeightProperty);
			var maxHeight = GetMaxHeight(targetElement) ?? (double)targetElement.GetValue(FrameworkElement.MaxHeightProperty);
			// Moving the left edge right by dx shrinks the width, so dx is bounded by width minus
			// the limits. For the right edge, dx grows the width. Example: width 200, min 50, max
			// 300. For Left, dx lies in [-100, 150]. For Right, it lies in [-150, 100].
			maxDx = (resizingPart & ResizeHandlerPart.Left) != 0 ? initialRect.Width - minWidth : maxWidth - initialRect.Width;
			minDx = (resizingPart & ResizeHandlerPart.Left) != 0 ? initialRect.Width - maxWidth : minWidth - initialRect.Width;
			// The same rule applies vertically: Top works like Left, and any other part works like
			// Bottom.
			maxDy = (resizingPart & ResizeHandlerPart.Top) != 0 ? initialRect.Height - minHeight : maxHeight - initialRect.Height; ;
			minDy = (resizingPart & ResizeHandlerPart.Top) != 0 ? initialRect.Height - maxHeight : minHeight - initialRect.Height; ;

			var rfb = mgr as IResizableFeedback;
			if (rfb != null)
				rfb.OnResizeStart(targetElement, resizingPart);

			// LayoutManager may cancel resizing. For example, some layout managers can change resizable element to absolute panel that will be cause the transition to resizing.
			if (cancelResizing)
				return;

			// If capture fails, IsResizing stays false and moves only update the cursor.
			IsResizing = Mouse.Capture(resizeHandler);
		}

		/// <summary>
		/// Detaches the three handlers from the handler element, the one the attached ResizeTarget
		/// is set on, not from the target itself.
		/// </summary>
		private static void Deinitialize(UIElement element)
		{
			element.MouseLeftButtonDown -= HandlerOnPreviewMouseDown;
			element.MouseLeftButtonUp -= HandlerOnPreviewMouseUp;
			element.MouseMove -= HandlerOnPreviewMouseMove;
		}

		private static ILayoutManager GetLayoutManager(UIElement element)
		{
			// Uses the element's own manager, otherwise the one from its parent. Null when neither
			// exists.
			return LayoutManager.GetManager(element) ?? LayoutManager.GetParentManager(element);
		}

		private static void Initialize(UIElement element)
		{
			element.MouseLeftButtonDown += HandlerOnPreviewMouseDown;
			element.MouseLeftButtonUp += HandlerOnPreviewMouseUp;
			element.MouseMove += HandlerOnPreviewMouseMove;
		}

		private static void OnMinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Here the allowed parts are read from the handler element itself, whereas hover and
		/// mouse-down read them from the target.
		/// </summary>
		private static void OnResizeHandlerPartPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
			var element = depObj as FrameworkElement;

			if (element == null)
				return;

			var part = (ResizeHandlerPart)args.NewValue;

			UpdateCursor(element, (GetAllowResizePart(element) & part) != 0 ? part : ResizeHandlerPart.Undefined);
		}

		/// <summary>
		/// Called when [resizable element property changed].
		/// </summary>
		/// <param name="depObj">The dep obj.</param>
		/// <param name="args">The args.</param>
		private static void OnResizeTargetPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
		{
			// On a change from one target to another, the handlers are removed and re-added, so
			// the handler keeps a single subscription.
			var handlerElement = (UIElement)depObj;
			var oldElement = (UIElement)args.OldValue;
			var newElement = (UIElement)args.NewValue;

			if (oldElement != null)
				Deinitialize(handlerElement);

			if (newElement != null)
				Initialize(handlerElement);
		}

		private static void UpdateCursor(FrameworkElement element, ResizeHandlerPart part)
		{
			// Only the eight named edges and corners get a sizing cursor. Undefined, or any other
			// combination of parts, shows the arrow.
			switch (part)
			{
				case ResizeHandlerPart.TopLeft:
				case ResizeHandlerPart.BottomRight:
					element.Cursor = Cursors.SizeNWSE;
					break;
				case ResizeHandlerPart.TopRight:
				case ResizeHandlerPart.BottomLeft:
					element.Cursor = Cursors.SizeNESW;
					break;
				case ResizeHandlerPart.Top:
				case ResizeHandlerPart.Bottom:
					element.Cursor = Cursors.SizeNS;
					break;
				case ResizeHandlerPart.Left:
				case ResizeHandlerPart.Right:
					element.Cursor = Cursors.SizeWE;
					break;
				default:
					element.Cursor = Cursors.Arrow;
					break;
			}
		}


		/// <summary>
		/// Handles the <see cref="UIElement.MouseLeftButtonDown"/> event of the  related element.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private static void HandlerOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var handlerElement = (UIElement)sender;
			// This local shadows the static targetElement field, which StartResizing sets.
			var targetElement = GetResizeTarget(handlerElement);
			var part = GetResizeHandlerPart(handlerElement);

			// Undefined never starts a drag. Otherwise the part must share a bit with the target's
			// AllowResizePart.
			if (part != ResizeHandlerPart.Undefined && (GetAllowResizePart(targetElement) & part) != 0)
			{
				StartResizing(targetElement, handlerElement, part);
				// Marked handled only when a drag was requested, even if StartResizing then
				// returned without capturing.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handles the <see cref="UIElement.MouseMove"/> event of the related element.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
		private static void HandlerOnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (!IsResizing)
			{
				var element = (FrameworkElement)sender;
				var target = GetResizeTarget(element);
				var part = GetResizeHandlerPart(element);

				UpdateCursor(element, (GetAllowResizePart(target) & part) != 0 ? part : ResizeHandlerPart.Undefined);
			}
			else
			{
				// While resizing, the handler's own properties are ignored: target, part, and
				// start data all come from the static fields set in StartResizing.
				var mgr = GetLayoutManager(targetElement);
				var curPoint = Mouse.HostPoint;
				// A part with no bits besides Top and Bottom gets no horizontal offset. The same
				// rule holds for Left/Right and the vertical offset.
				var dx = (resizingPart & ~(ResizeHandlerPart.Top | ResizeHandlerPart.Bottom)) == 0 ? 0.0 : curPoint.X - startResizePoint.X;
				var dy = (resizingPart & ~(ResizeHandlerPart.Left | ResizeHandlerPart.Right)) == 0 ? 0.0 : curPoint.Y - startResizePoint.Y;

				// Clamping uses the bounds from StartResizing, so the width and height never pass
				// the limits.
				dx = Math.Min(dx, maxDx);
				dx = Math.Max(dx, minDx);
				dy = Math.Min(dy, maxDy);
				dy = Math.Max(dy, minDy);

				// The clamped offset moves only the edges in the part. Example: initial rect at
				// (10,10) with size 200x100, part Left, mouse moved -30. Then dleft is -30, and
				// the new rect spans 10-30=-20 to 210, width 230.
				var dleft = (resizingPart & ResizeHandlerPart.Left) != 0 ? dx : 0;
				var dright = (resizingPart & ResizeHandlerPart.Right) != 0 ? dx : 0;
				var dtop = (resizingPart & ResizeHandlerPart.Top) != 0 ? dy : 0;
				var dbottom = (resizingPart & ResizeHandlerPart.Bottom) != 0 ? dy : 0;

				targetRect = new Rect(new Point(initialRect.Left + dleft, initialRect.Top + dtop), new Point(initialRect.Right + dright, initialRect.Bottom + dbottom));
				// The position is set before the size. When the left or top edge moves, both
				// change together.
				mgr.SetPosition(targetElement, new Point(targetRect.Left, targetRect.Top));
				mgr.SetSize(targetElement, new Size(targetRect.Width, targetRect.Height));

				var rfb = mgr as IResizableFeedback;
				if (rfb != null)
					rfb.OnResize(targetElement, resizingPart, targetRect);
			}
		}

		/// <summary>
		/// Handles the <see cref="UIElement.MouseLeftButtonUp"/> event of the related element.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
		private static void HandlerOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Also runs on a button up that does not end a drag; CompleteResizing returns early
			// then.
			CompleteResizing();
		}
	}
}
