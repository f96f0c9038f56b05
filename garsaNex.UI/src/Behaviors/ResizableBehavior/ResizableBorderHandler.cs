/*
 * Decides which edges of an element the pointer is over, for resizing. Enabling IsEnabled
 * subscribes to MouseMove and makes sure a resize target exists, defaulting to the element. On
 * each move, unless a resize is in progress, the pointer position is tested against edge bands
 * sized by ResizeBorderThickness. The resulting flags are stored through
 * ResizableBehavior.SetResizeHandlerPart.
 */
namespace garsaNex.Behaviors.ResizableBehavior
{
    #region

    using System.Windows;
    using System.Windows.Input;
    using garsaNex.XamlCore;

    #endregion

    public static class ResizableBorderHandler
    {
        #region Static Fields

        public static readonly DependencyProperty IsEnabledProperty = DependencyPropertyManager.RegisterAttached(
            "IsEnabled", 
            typeof(bool), 
            typeof(ResizableBorderHandler), 
            new PropertyMetadata(false, OnIsEnabledPropertyChanged));

        /// <summary>
        /// Width of the edge bands per side. With the default zero thickness, an edge matches only
        /// when the pointer lies exactly on it.
        /// </summary>
        public static readonly DependencyProperty ResizeBorderThicknessProperty = DependencyPropertyManager.RegisterAttached(
            "ResizeBorderThickness", 
            typeof(Thickness), 
            typeof(ResizableBorderHandler), 
            new PropertyMetadata(new Thickness()));

        #endregion

        #region Methods

        public static bool GetIsEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static Thickness GetResizeBorderThickness(UIElement element)
        {
            return (Thickness)element.GetValue(ResizeBorderThicknessProperty);
        }

        public static void SetIsEnabled(UIElement element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static void SetResizeBorderThickness(UIElement element, Thickness value)
        {
            element.SetValue(ResizeBorderThicknessProperty, value);
        }

        /// <summary>
        /// ORs in the flag of each edge whose band, `dc` times that side's thickness, contains the
        /// position. For a 200x100 element with thickness 4 on every side and dc 1, the point (198,
        /// 2) gives Top and Right.
        /// </summary>
        private static ResizeHandlerPart CalcResizeHandlerPart(
            Point position, 
            double height, 
            double width, 
            Thickness gbThikness, 
            int dc)
        {
            var handlerPart = ResizeHandlerPart.Undefined;
            handlerPart |= (position.Y >= 0 && position.Y <= dc * gbThikness.Top) ? ResizeHandlerPart.Top : 0;
            handlerPart |= (position.Y >= height - dc * gbThikness.Bottom && position.Y <= height)
                               ? ResizeHandlerPart.Bottom
                               : 0;
            handlerPart |= (position.X >= 0 && position.X <= dc * gbThikness.Left) ? ResizeHandlerPart.Left : 0;
            handlerPart |= (position.X >= width - dc * gbThikness.Right && position.X <= width)
                               ? ResizeHandlerPart.Right
                               : 0;

            return handlerPart;
        }

        private static void Deinitialize(FrameworkElement border)
        {
            // Removes the same handler that Initialize added.
            border.MouseMove -= BorderOnPreviewMouseMove;
        }

        /// <summary>
        /// A first pass uses the plain thickness. If the pointer is in any band, a second pass with
        /// doubled bands adds neighbouring edges, so corners are easier to catch. With thickness 4,
        /// the point (6, 2) on a 200x100 element gives Top in the first pass, then Left as well,
        /// because 6 is within the 8-wide left band.
        /// </summary>
        private static ResizeHandlerPart GetResizeHandlerPart(FrameworkElement border, Point position)
        {
            // Outside the element, as IsMouseOver judges, no edge is reported.
            if (!border.IsMouseOver(position))
            {
                return ResizeHandlerPart.Undefined;
            }

            var dc = GetResizeBorderThickness(border);
            var width = border.ActualWidth;
            var height = border.ActualHeight;
            var handlerPart = CalcResizeHandlerPart(position, height, width, dc, 1);

            if (handlerPart != ResizeHandlerPart.Undefined)
            {
                handlerPart |= CalcResizeHandlerPart(position, height, width, dc, 2);
            }

            return handlerPart;
        }

        private static void Initialize(FrameworkElement border)
        {
            border.MouseMove += BorderOnPreviewMouseMove;
            // Keeps an existing resize target and falls back to the element itself.
            ResizableBehavior.SetResizeTarget(border, ResizableBehavior.GetResizeTarget(border) ?? border);
        }

        private static void OnIsEnabledPropertyChanged(
            DependencyObject depObj, 
            DependencyPropertyChangedEventArgs args)
        {
            var fElement = (FrameworkElement)depObj;
            var oValue = (bool)args.OldValue;
            var nValue = (bool)args.NewValue;

            if (oValue)
            {
                Deinitialize(fElement);
            }

            if (nValue)
            {
                Initialize(fElement);
            }
        }

        private static void BorderOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // During a resize, the handler part is left as it was when the resize began.
            if (ResizableBehavior.IsResizing)
            {
                return;
            }

            var border = (FrameworkElement)sender;
            ResizableBehavior.SetResizeHandlerPart(border, GetResizeHandlerPart(border, e.GetPosition(border)));
        }

        #endregion
    }
}
