/*
 * Paints one piece of an image per render. Both properties are marked AffectsRender, so changing
 * either one reruns OnRender, which builds a new brush from their current values on every pass.
 */
using System.Windows;
using System.Windows.Media;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// One tile of a TileTransitionControl: it shows the ViewBox part of ImageSource (in the image's
    /// own units) stretched over itself.
    /// </summary>
    public class TileControl : FrameworkElement
    {
        public static readonly DependencyProperty ImageSourceProperty = DependencyPropertyManager.Register("ImageSource", typeof(ImageSource), typeof(TileControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ViewBoxProperty = DependencyPropertyManager.Register("ViewBox", typeof(Rect), typeof(TileControl), new FrameworkPropertyMetadata(new Rect(), FrameworkPropertyMetadataOptions.AffectsRender));

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public Rect ViewBox
        {
            get { return (Rect)GetValue(ViewBoxProperty); }
            set { SetValue(ViewBoxProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Without an image nothing is drawn, not even a background, so the tile stays
            // transparent.
            if (ImageSource == null)
                return;

            // Absolute units read ViewBox in the image's own coordinates, and Fill ignores the
            // aspect ratio. A 50x100 ViewBox drawn in a 200x200 tile is stretched four times
            // across and twice down.
            var brush = new ImageBrush(ImageSource) { Viewbox = ViewBox, ViewboxUnits = BrushMappingMode.Absolute, Stretch = Stretch.Fill };
            // A Rect built from RenderSize starts at the element's origin, so the image covers
            // exactly the arranged area.
            drawingContext.DrawRectangle(brush, null, new Rect(RenderSize));
        }
    }
}
