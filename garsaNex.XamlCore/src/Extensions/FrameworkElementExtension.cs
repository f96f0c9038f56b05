/*
 * Keeps an attached bitmap snapshot of a FrameworkElement current. SetVisualBrushMode ends the
 * refresh subscription stored in VisualBitmapRefreshProperty, subscribes anew by mode (size
 * changes, each rendered frame, or once after the next layout pass), stores the new handle and
 * takes a snapshot. RefreshVisualBitmap renders the element into a RenderTargetBitmap and stores
 * it in VisualBitmapProperty, or null when the element has no size.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using garsaNex.Core;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Extensions
{
    public static class FrameworkElementExtension
    {
        /// <summary>
        /// A bitmap snapshot of the element, taken as its VisualBrushMode says.
        /// </summary>
        public static readonly DependencyProperty VisualBitmapProperty = DependencyPropertyManager.RegisterAttached(
            "VisualBitmap", typeof(ImageSource), typeof(FrameworkElementExtension), new PropertyMetadata(null));

        /// <summary>
        /// Holds the current mode's subscription so the next SetVisualBrushMode call can end it;
        /// null for Disabled.
        /// </summary>
        private static readonly DependencyProperty VisualBitmapRefreshProperty = DependencyPropertyManager.RegisterAttached(
            "VisualBitmapRefresh", typeof(IDisposable), typeof(FrameworkElementExtension), new PropertyMetadata(null));

        public static ImageSource GetVisualBitmap(FrameworkElement fre)
        {
            return (ImageSource)fre.GetValue(VisualBitmapProperty);
        }

        /// <summary>
        /// Takes a snapshot now (OnLayoutUpdate: after the next layout pass) and, by the mode, again on
        /// each size change or each rendered frame; the mode replaces the one set before.
        /// </summary>
        public static void SetVisualBrushMode(this FrameworkElement fre, VisualBrushMode mode)
        {
            // Ends the previous mode's subscription first; without this, the old and new refreshes
            // would both keep running.
            fre.GetValue<IDisposable>(VisualBitmapRefreshProperty).Do(r => r.Dispose());
            IDisposable refresh = null;
            switch (mode)
            {
                case VisualBrushMode.RefreshOnSizeChange:
                    refresh = fre.OnSizeChanged(() => RefreshVisualBitmap(fre));
                    break;
                case VisualBrushMode.RefreshOnRender:
                    EventHandler onRendering = (s, e) => RefreshVisualBitmap(fre);
                    CompositionTarget.Rendering += onRendering;
                    refresh = new DelegateDisposable(() => CompositionTarget.Rendering -= onRendering);
                    break;
                case VisualBrushMode.OnLayoutUpdate:
                    // One-shot: the handler ends its own subscription and clears the stored handle
                    // before rendering, so later layout passes take no snapshot.
                    refresh = fre.OnLayoutUpdated(() =>
                    {
                        fre.GetValue<IDisposable>(VisualBitmapRefreshProperty).Do(r => r.Dispose());
                        fre.ClearValue(VisualBitmapRefreshProperty);
                        RefreshVisualBitmap(fre);
                    });
                    break;
            }
            fre.SetValue(VisualBitmapRefreshProperty, refresh);
            // OnLayoutUpdate waits for the layout pass; every other mode, Disabled included, takes
            // a snapshot now.
            if (mode != VisualBrushMode.OnLayoutUpdate)
            {
                RefreshVisualBitmap(fre);
            }
        }

        /// <summary>
        /// An element not yet laid out (no size) has no snapshot.
        /// </summary>
        private static void RefreshVisualBitmap(FrameworkElement fre)
        {
            // Ceiling rounds up so the bitmap covers the whole element, e.g. 100.2 by 50 gives 101
            // by 50 pixels.
            var width = (int)Math.Ceiling(fre.ActualWidth);
            var height = (int)Math.Ceiling(fre.ActualHeight);
            RenderTargetBitmap bitmap = null;
            if (width > 0 && height > 0)
            {
                // 96 DPI maps one pixel to one device-independent unit.
                bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(fre);
            }
            // Null is stored too, so an element without size loses its old snapshot.
            fre.SetValue(VisualBitmapProperty, bitmap);
        }
    }
}
