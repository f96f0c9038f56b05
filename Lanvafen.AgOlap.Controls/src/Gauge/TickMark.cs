/*
 * Carries the label, angle and radius of one gauge tick as dependency properties for its default
 * style to render; RoundTickBar sets Angle and Label and binds Radius.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    public class TickMark : Control
    {
        /// <summary>
        /// The field name differs from the registered name: the property is registered, and so
        /// bound and styled, as Label.
        /// </summary>
        public static readonly DependencyProperty DisplayValueProperty = DependencyProperty.Register("Label", typeof(string),
            typeof(TickMark), new PropertyMetadata(null));

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double),
            typeof(TickMark), new PropertyMetadata(0d));

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double),
            typeof(TickMark), new PropertyMetadata(0d));

        public TickMark()
        {
            DefaultStyleKey = typeof(TickMark);
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(DisplayValueProperty); }
            set { SetValue(DisplayValueProperty, value); }
        }
    }
}
