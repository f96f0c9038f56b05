/*
 * Defines a ButtonBase-derived button that stores a geometry glyph and its Fill, Stroke,
 * StrokeThickness and Stretch as dependency properties, for its template to draw. It also defines
 * a toggle variant that flips IsChecked on each click. The properties only store and return values
 * through GetValue and SetValue, and rendering is left to the default style chosen by
 * DefaultStyleKey.
 */
using System.Windows;
using System.Windows.Media;
using garsaNex.UI.Controls.Primitives;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Controls
{
    public class GlyphButton : ButtonBase
    {
        public GlyphButton()
        {
            // ToggleGlyphButton does not set its own key, so it also gets the GlyphButton default
            // style through this constructor.
            DefaultStyleKey = typeof (GlyphButton);
        }

        public Brush Fill
        {
            get
            {
                return (Brush) GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        public Geometry Glyph
        {
            get
            {
                return (Geometry) GetValue(GlyphProperty);
            }
            set
            {
                SetValue(GlyphProperty, value);
            }
        }

        public Stretch Stretch
        {
            get
            {
                return (Stretch) GetValue(StretchProperty);
            }
            set
            {
                SetValue(StretchProperty, value);
            }
        }

        public Brush Stroke
        {
            get
            {
                return (Brush) GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        public double StrokeThickness
        {
            get
            {
                return (double) GetValue(StrokeThicknessProperty);
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// A null default means a button shows no glyph until one is assigned.
        /// </summary>
        public static readonly DependencyProperty GlyphProperty =
            DependencyPropertyManager.Register(
                "Glyph",
                typeof (Geometry),
                typeof (GlyphButton),
                new PropertyMetadata(null));

        /// <summary>
        /// Stroke and Fill both default to null, so a glyph stays unpainted until at least one
        /// brush is set.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyPropertyManager.Register(
                "Stroke",
                typeof (Brush),
                typeof (GlyphButton),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FillProperty =
            DependencyPropertyManager.Register(
                "Fill",
                typeof (Brush),
                typeof (GlyphButton),
                new PropertyMetadata(null));

        /// <summary>
        /// The default thickness is 1, so setting only a Stroke brush already gives a visible
        /// one-unit outline.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyPropertyManager.Register(
                "StrokeThickness",
                typeof (double),
                typeof (GlyphButton),
                new PropertyMetadata(1d));

        /// <summary>
        /// Stretch.Fill by default scales the glyph to the full area without keeping its aspect
        /// ratio. Uniform keeps the proportions.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyPropertyManager.Register(
                "Stretch",
                typeof (Stretch),
                typeof (GlyphButton),
                new PropertyMetadata(Stretch.Fill));
    }

    public class ToggleGlyphButton : GlyphButton
    {
        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }
        /// <summary>
        /// Defaults to false, so a new toggle button starts unchecked.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyPropertyManager.Register(
                "IsChecked",
                typeof(bool),
                typeof(ToggleGlyphButton),
                new PropertyMetadata(false));

        /// <summary>
        /// base.OnClick runs before the flip, so anything it triggers still sees the old value. For
        /// example, false stays false until base.OnClick returns, then becomes true.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            IsChecked = !IsChecked;
        }
    }
}
