/*
 * Keeps one band's length and drawing options as dependency properties, and turns each change of
 * Length's value into the plain LengthChanged event, raised with the sector as sender and no event
 * data.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    /// <summary>
    /// One band of a sector stack: its share of the sweep (Length, in the stack's value units)
    /// and how it is drawn.
    /// </summary>
    public class RoundSector : DependencyObject
    {
        /// <summary>
        /// Length defaults to 0, so a new sector takes no share of the sweep until it is set; the
        /// callback runs only when the value actually changes, so setting the same value again
        /// raises nothing.
        /// </summary>
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(double),
            typeof(RoundSector), new PropertyMetadata(0D, OnLengthPropertyChanged));

        /// <summary>
        /// Thickness defaults to 1; unlike Length, changing it or any of the brush properties
        /// raises no event here.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness",
            typeof(double), typeof(RoundSector), new PropertyMetadata(1D));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush),
            typeof(RoundSector), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush),
            typeof(RoundSector), new PropertyMetadata(null));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness",
            typeof(double), typeof(RoundSector), new PropertyMetadata(0D));

        /// <summary>
        /// Raised when Length changes.
        /// </summary>
        public event EventHandler LengthChanged;

        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        private static void OnLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered on RoundSector; copying the
            // handler before the null test keeps a listener removed in between from causing a null
            // call.
            var handler = ((RoundSector)d).LengthChanged;
            if (handler != null)
                handler(d, EventArgs.Empty);
        }
    }
}
