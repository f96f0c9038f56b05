using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    /// <summary>
    /// Base of the dial parts: a circle centred in the control and the arc of it that they cover,
    /// from StartAngle (degrees, counterclockwise from three o'clock) over SweepAngle.
    /// </summary>
    public class RoundSweepControl : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty RadiusScaleProperty = DependencyProperty.Register("RadiusScale",
            typeof(double), typeof(RoundSweepControl), new PropertyMetadata(1D, OnRadiusScalePropertyChanged));

        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle",
            typeof(double), typeof(RoundSweepControl), new PropertyMetadata(225D, OnSweepOptionPropertyChanged));

        public static readonly DependencyProperty SweepAngleProperty = DependencyProperty.Register("SweepAngle",
            typeof(double), typeof(RoundSweepControl), new PropertyMetadata(270D, OnSweepOptionPropertyChanged));

        public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register("SweepDirection",
            typeof(SweepDirection), typeof(RoundSweepControl), new PropertyMetadata(SweepDirection.Clockwise, OnSweepOptionPropertyChanged));

        public RoundSweepControl()
        {
            SizeChanged += (sender, args) => OnRadiusChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Half the smaller side of the control times RadiusScale; PropertyChanged tells when it
        /// changes, so bindings to it follow the control's size.
        /// </summary>
        public virtual double Radius
        {
            get { return RadiusScale * Math.Min(ActualWidth, ActualHeight) / 2; }
        }

        public double RadiusScale
        {
            get { return (double)GetValue(RadiusScaleProperty); }
            set { SetValue(RadiusScaleProperty, value); }
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double SweepAngle
        {
            get { return (double)GetValue(SweepAngleProperty); }
            set { SetValue(SweepAngleProperty, value); }
        }

        /// <summary>
        /// The way the arc runs on screen from StartAngle.
        /// </summary>
        public SweepDirection SweepDirection
        {
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }

        /// <summary>
        /// Called when the size or RadiusScale changes; raises PropertyChanged for Radius.
        /// </summary>
        protected virtual void OnRadiusChanged()
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs("Radius"));
        }

        /// <summary>
        /// Called when StartAngle, SweepAngle or SweepDirection changes, for the derived controls
        /// to lay themselves out again; the base has nothing to lay out.
        /// </summary>
        protected virtual void OnSweepOptionPropertyChanged()
        {
        }

        private static void OnRadiusScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RoundSweepControl)d).OnRadiusChanged();
        }

        private static void OnSweepOptionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RoundSweepControl)d).OnSweepOptionPropertyChanged();
        }
    }
}
