using System.Windows;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    /// <summary>
    /// A dial part that maps the value range Min..Max onto its sweep.
    /// </summary>
    public class SweepRangeControl : RoundSweepControl
    {
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double),
            typeof(SweepRangeControl), new PropertyMetadata(0D, OnRangePropertyChanged));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double),
            typeof(SweepRangeControl), new PropertyMetadata(100D, OnRangePropertyChanged));

        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// Called when Min or Max changes, for the derived controls to update what shows the
        /// range; the base shows nothing of it.
        /// </summary>
        protected virtual void OnRangeChanged()
        {
        }

        private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SweepRangeControl)d).OnRangeChanged();
        }
    }
}
