/*
 * Draws a two-thumb range selector on a canvas: the track holds a base line, a highlighted
 * selection and two thumbs, and the tick bar below holds one mark and one caption per
 * TicksCollection item. Changes of Minimum, Maximum, MinValue or MaxValue, of the track's size, of
 * a caption's size or of TicksCollection all lead to UpdateParts, which places the line,
 * selection, thumbs and ticks again from the current values. Dragging a thumb turns its pixel
 * change into a value change and writes MinValue or MaxValue. Those property callbacks then move
 * the parts and raise MinValueChanged or MaxValueChanged. IsDragging and the DragStarted and
 * DragCompleted events mark the span of a drag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A horizontal slider whose two thumbs choose the range MinValue..MaxValue within
    /// Minimum..Maximum, with a tick bar below that spreads the Captions of TicksCollection evenly
    /// from Minimum to Maximum. Values set in code are taken as they are; a dragged thumb stays
    /// within the limits and on its own side of the other thumb.
    /// </summary>
    public class RangeSlider : UserControl
    {
        /// <summary>
        /// Both thumbs are this wide; the travel width and the half-thumb offsets of the line,
        /// selection and ticks all derive from it.
        /// </summary>
        private const double ThumbWidth = 10;

        /// <summary>
        /// A change of either limit only places the parts again; MinValue and MaxValue are not
        /// clamped to the new limits, and ToPosition shows values outside them at the nearer end.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
            typeof(double), typeof(RangeSlider), new PropertyMetadata(0.0, OnLayoutPropertyChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
            typeof(double), typeof(RangeSlider), new PropertyMetadata(0.0, OnLayoutPropertyChanged));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue",
            typeof(double), typeof(RangeSlider), new PropertyMetadata(0.0, OnMinValuePropertyChanged));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",
            typeof(double), typeof(RangeSlider), new PropertyMetadata(0.0, OnMaxValuePropertyChanged));

        /// <summary>
        /// Only assigning a collection rebuilds the marks and captions; the callback reads the
        /// items once.
        /// </summary>
        public static readonly DependencyProperty TicksCollectionProperty = DependencyProperty.Register("TicksCollection",
            typeof(IEnumerable), typeof(RangeSlider), new PropertyMetadata(null, OnTicksCollectionPropertyChanged));

        public static readonly DependencyProperty ShowTickBarProperty = DependencyProperty.Register("ShowTickBar",
            typeof(bool), typeof(RangeSlider), new PropertyMetadata(true, OnShowTickBarPropertyChanged));

        private readonly Canvas track = new Canvas { Height = 20 };
        private readonly Rectangle line = new Rectangle { Height = 4, Fill = SystemColors.ControlDarkBrush };
        private readonly Rectangle selection = new Rectangle { Height = 4, Fill = SystemColors.HighlightBrush };
        private readonly Thumb minThumb = new Thumb { Width = ThumbWidth, Height = 18 };
        private readonly Thumb maxThumb = new Thumb { Width = ThumbWidth, Height = 18 };
        private readonly Canvas tickBar = new Canvas { Height = 24 };
        /// <summary>
        /// Pairs each tick mark with its caption, in TicksCollection order, so UpdateParts can
        /// place them by index.
        /// </summary>
        private readonly List<KeyValuePair<Rectangle, TextBlock>> ticks = new List<KeyValuePair<Rectangle, TextBlock>>();

        public RangeSlider()
        {
            foreach (var part in new FrameworkElement[] { this.line, this.selection, this.minThumb, this.maxThumb })
            {
                // Thumbs, 18 high, sit at 1 in the 20-high track; the 4-high line and selection
                // sit at 8, so all are centred on y = 10. Later children draw on top, so the
                // thumbs cover the selection, which covers the line.
                Canvas.SetTop(part, part is Thumb ? 1 : 8);
                this.track.Children.Add(part);
            }
            var root = new StackPanel();
            root.Children.Add(this.track);
            root.Children.Add(this.tickBar);
            Content = root;

            // ActualWidth is known only after layout, so positions are recomputed whenever the
            // track is resized.
            this.track.SizeChanged += delegate { this.UpdateParts(); };
            foreach (var thumb in new[] { this.minThumb, this.maxThumb })
            {
                thumb.DragStarted += this.OnThumbDragStarted;
                thumb.DragCompleted += this.OnThumbDragCompleted;
            }
            // Clamps the new MinValue to Minimum..MaxValue: with Minimum 0, MaxValue 30 and
            // MinValue 25, a step worth +10 gives Min(30, 35) = 30, so the thumbs meet but do not
            // cross.
            this.minThumb.DragDelta += (s, e) => MinValue = Math.Max(Minimum, Math.Min(MaxValue, MinValue + this.ToValueChange(e.HorizontalChange)));
            // The mirror of the line above: MaxValue stays within MinValue..Maximum.
            this.maxThumb.DragDelta += (s, e) => MaxValue = Math.Min(Maximum, Math.Max(MinValue, MaxValue + this.ToValueChange(e.HorizontalChange)));
        }

        public event EventHandler MinValueChanged;

        public event EventHandler MaxValueChanged;

        public event EventHandler DragStarted;

        public event EventHandler DragCompleted;

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// The items shown as ticks, the first at Minimum and the last at Maximum.
        /// </summary>
        public IEnumerable TicksCollection
        {
            get { return (IEnumerable)GetValue(TicksCollectionProperty); }
            set { SetValue(TicksCollectionProperty, value); }
        }

        public bool ShowTickBar
        {
            get { return (bool)GetValue(ShowTickBarProperty); }
            set { SetValue(ShowTickBarProperty, value); }
        }

        /// <summary>
        /// True from a thumb's drag start to its drag end.
        /// </summary>
        public bool IsDragging { get; private set; }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RangeSlider)d).UpdateParts();
        }

        /// <summary>
        /// The property system calls this only on a real change, so MinValueChanged fires for drags
        /// and for code alike, but not when the same value is set again.
        /// </summary>
        private static void OnMinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (RangeSlider)d;
            slider.UpdateParts();
            slider.Raise(slider.MinValueChanged);
        }

        private static void OnMaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (RangeSlider)d;
            slider.UpdateParts();
            slider.Raise(slider.MaxValueChanged);
        }

        private static void OnShowTickBarPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (RangeSlider)d;
            // Collapsed rather than Hidden, so the StackPanel gives the hidden tick bar no height.
            slider.tickBar.Visibility = slider.ShowTickBar ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnTicksCollectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (RangeSlider)d;
            slider.tickBar.Children.Clear();
            slider.ticks.Clear();
            // A null collection leaves an empty tick bar.
            foreach (var item in (slider.TicksCollection ?? new object[0]).Cast<object>())
            {
                var mark = new Rectangle { Width = 1, Height = 4, Fill = SystemColors.ControlDarkBrush };
                var label = new TextBlock { DataContext = item };
                // Each caption is bound to the item's Caption property, so any item type with such
                // a property can be used.
                label.SetBinding(TextBlock.TextProperty, new Binding("Caption"));
                // A caption is centred on its mark using its ActualWidth, which changes once the
                // text is measured, so each resize places the parts again.
                label.SizeChanged += delegate { slider.UpdateParts(); };
                Canvas.SetTop(label, 5);
                slider.tickBar.Children.Add(mark);
                slider.tickBar.Children.Add(label);
                slider.ticks.Add(new KeyValuePair<Rectangle, TextBlock>(mark, label));
            }
            slider.UpdateParts();
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            IsDragging = true;
            this.Raise(DragStarted);
        }

        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsDragging = false;
            this.Raise(DragCompleted);
        }

        /// <summary>
        /// The width the thumbs travel over: the track less one thumb.
        /// </summary>
        private double TravelWidth
        {
            // Example: a 110-wide track gives 100; a track narrower than a thumb gives 0.
            get { return Math.Max(0, this.track.ActualWidth - ThumbWidth); }
        }

        private double ToValueChange(double horizontalChange)
        {
            // Scales pixels to value units: with TravelWidth 100 and limits 0..50, a 20-pixel drag
            // changes the value by 10. Without travel width, as before layout, a drag changes
            // nothing.
            return TravelWidth > 0 ? horizontalChange / TravelWidth * (Maximum - Minimum) : 0;
        }

        /// <summary>
        /// A thumb's left edge for a value; values outside the limits are shown at the nearer end.
        /// </summary>
        private double ToPosition(double value)
        {
            var range = Maximum - Minimum;
            // With limits 0..50 and TravelWidth 100, value 25 gives 0.5 × 100 = 50, and value 80
            // is clamped to fraction 1 and gives 100. Equal or reversed limits put both thumbs at
            // 0.
            return range > 0 ? Math.Max(0, Math.Min(1, (value - Minimum) / range)) * TravelWidth : 0;
        }

        private void UpdateParts()
        {
            this.line.Width = TravelWidth;
            // The line starts at the centre of a thumb at position 0 and ends at the centre of one
            // at TravelWidth.
            Canvas.SetLeft(this.line, ThumbWidth / 2);
            double min = this.ToPosition(MinValue);
            double max = this.ToPosition(MaxValue);
            Canvas.SetLeft(this.minThumb, min);
            Canvas.SetLeft(this.maxThumb, max);
            Canvas.SetLeft(this.selection, min + ThumbWidth / 2);
            // MinValue above MaxValue, possible when set in code, gives an empty selection instead
            // of a negative width.
            this.selection.Width = Math.Max(0, max - min);
            for (int i = 0; i < this.ticks.Count; i++)
            {
                // Ticks are spread evenly between the extreme thumb centres: with 3 ticks and
                // TravelWidth 100, x is 5, 55 and 105; a single tick sits at 5.
                double x = ThumbWidth / 2 + (this.ticks.Count > 1 ? TravelWidth * i / (this.ticks.Count - 1) : 0);
                Canvas.SetLeft(this.ticks[i].Key, x);
                // Before the caption is measured its ActualWidth is 0, so its left edge sits on
                // the mark until the next pass.
                Canvas.SetLeft(this.ticks[i].Value, x - this.ticks[i].Value.ActualWidth / 2);
            }
        }
    }
}
