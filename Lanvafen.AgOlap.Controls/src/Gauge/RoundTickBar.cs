/*
 * Builds the tick marks of a round gauge scale as TickMark controls inside the template grid named
 * ticksGrid, and keeps their angles and labels in step with the sweep and the value range. There
 * are MajorTickCountInt major ticks and, between each adjacent pair of majors, MinorTickCountInt −
 * 1 minor ticks. Minor ticks are listed interval by interval so that UpdateTickAngles can find
 * them by index. Count changes recreate the ticks and then reapply angles, labels and templates,
 * because new ticks start with none of them. Range changes touch only labels, and sweep changes
 * only angles.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    public class RoundTickBar : SweepRangeControl
    {
        public static readonly DependencyProperty MajorTickTemplateProperty = DependencyProperty.Register("MajorTickTemplate",
         typeof(ControlTemplate), typeof(RoundTickBar), new PropertyMetadata(null, OnTickTemplatePropertyChanged));

        public static readonly DependencyProperty MinorTickTemplateProperty = DependencyProperty.Register("MinorTickTemplate",
         typeof(ControlTemplate), typeof(RoundTickBar), new PropertyMetadata(null, OnTickTemplatePropertyChanged));

        public static readonly DependencyProperty MajorTickCountProperty = DependencyProperty.Register("MajorTickCount",
          typeof(int), typeof(RoundTickBar), new PropertyMetadata(10, OnMajorTickCountPropertyChanged));

        public static readonly DependencyProperty MinorTickCountProperty = DependencyProperty.Register("MinorTickCount",
          typeof(int), typeof(RoundTickBar), new PropertyMetadata(5, OnMinorTickCountPropertyChanged));

        public static readonly DependencyProperty TickLabelStringFormatProperty = DependencyProperty.Register("TickLabelStringFormat",
         typeof(string), typeof(RoundTickBar), new PropertyMetadata(null, OnTickLabelStringFormatPropertyChanged));

        private Grid ticksGrid;

        public string TickLabelStringFormat
        {
            get { return (string)GetValue(TickLabelStringFormatProperty); }
            set { SetValue(TickLabelStringFormatProperty, value); }
        }

        public int MinorTickCount
        {
            get { return (int)GetValue(MinorTickCountProperty); }
            set { SetValue(MinorTickCountProperty, value); }
        }

        public int MajorTickCount
        {
            get { return (int)GetValue(MajorTickCountProperty); }
            set { SetValue(MajorTickCountProperty, value); }
        }

        public ControlTemplate MajorTickTemplate
        {
            get { return (ControlTemplate)GetValue(MajorTickTemplateProperty); }
            set { SetValue(MajorTickTemplateProperty, value); }
        }

        public ControlTemplate MinorTickTemplate
        {
            get { return (ControlTemplate)GetValue(MinorTickTemplateProperty); }
            set { SetValue(MinorTickTemplateProperty, value); }
        }



        /// <summary>
        /// At least two majors keeps the divisor MajorTickCount − 1 in the angle and label steps
        /// above zero.
        /// </summary>
        private int MajorTickCountInt { get { return System.Math.Max(2, MajorTickCount); } }

        /// <summary>
        /// MinorTickCount counts the intervals between two majors, so 0 or 1 yields no minor ticks.
        /// </summary>
        private int MinorTickCountInt { get { return System.Math.Max(0, MinorTickCount); } }


        private readonly List<TickMark> majorTickCollection = new List<TickMark>();

        private readonly List<TickMark> minorTickCollection = new List<TickMark>();

        public RoundTickBar()
        {
            DefaultStyleKey = typeof(RoundTickBar);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Ticks can only be created once this part is found; the Create methods return early
            // while it is null.
            ticksGrid = (Grid)GetTemplateChild("ticksGrid");

            BuldTickMarks();
        }

        private void BuldTickMarks()
        {
            CreateMajorTicks();
            CreateMinorTicks();
            UpdateTickAngles();
            UpdateTickLabels();
            UpdateTickTemplates();
        }

        private static void OnMajorTickCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (RoundTickBar)d;

            // Minor ticks are recreated as well because their number depends on the major count.
            c.CreateMajorTicks();
            c.CreateMinorTicks();
            c.UpdateTickAngles();
            c.UpdateTickLabels();
            c.UpdateTickTemplates();
        }

        private static void OnMinorTickCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (RoundTickBar)d;

            c.CreateMinorTicks();
            c.UpdateTickAngles();
            c.UpdateTickLabels();
            c.UpdateTickTemplates();
        }

        private static void OnTickTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (RoundTickBar)d;

            c.UpdateTickTemplates();
        }

        private void UpdateTickTemplates()
        {
            // Templates go onto every tick on each call, so newly created ticks pick up the
            // current templates.
            foreach (var majorTick in majorTickCollection)
            {
                majorTick.Template = MajorTickTemplate;
            }

            foreach (var minorTick in minorTickCollection)
            {
                minorTick.Template = MinorTickTemplate;
            }
        }

        private void CreateMinorTicks()
        {
            if (ticksGrid == null)
                return;

            foreach (var tickMark in minorTickCollection)
            {
                // Removes only the controls this bar created, leaving any other children of the
                // grid in place.
                ticksGrid.Children.Remove(tickMark);
            }
            minorTickCollection.Clear();

            var n = MajorTickCountInt;
            var l = MinorTickCountInt;
            // The return at the last major makes the loop cover n − 1 intervals; example: 5 majors
            // and MinorTickCount 4 give 4 × 3 = 12 minor ticks.
            for (int j = 0; j < n; j++)
            {
                if (j == n - 1)
                    return;

                for (int i = 1; i < l; i++)
                {
                    var tick = CreateTick();

                    minorTickCollection.Add(tick);
                    ticksGrid.Children.Add(tick);
                }
            }
        }

        private void CreateMajorTicks()
        {
            if (ticksGrid == null)
                return;

            foreach (var tickMark in majorTickCollection)
            {
                ticksGrid.Children.Remove(tickMark);
            }
            majorTickCollection.Clear();

            var n = MajorTickCountInt;
            for (var i = 0; i < n; i++)
            {
                var tick = CreateTick();

                majorTickCollection.Add(tick);
                ticksGrid.Children.Add(tick);
            }
        }

        protected override void OnRangeChanged()
        {
            base.OnRangeChanged();

            UpdateTickLabels();
        }

        protected override void OnSweepOptionPropertyChanged()
        {
            base.OnSweepOptionPropertyChanged();

            UpdateTickAngles();
        }

        private static void OnTickLabelStringFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (RoundTickBar)d;
            c.UpdateTickLabels();
        }

        private void UpdateTickAngles()
        {
            var majorTickCount = MajorTickCountInt;
            var minorTickCount = MinorTickCountInt;

            // Majors are spaced k apart and minors k2 = k / MinorTickCount apart inside each
            // interval; d flips the direction for a clockwise sweep, and the result is negated
            // like the angles in RoundSectorControl.
            var k = SweepAngle / (majorTickCount - 1);
            var k2 = k / minorTickCount;
            var a = StartAngle;
            var d = SweepDirection == SweepDirection.Clockwise ? -1.0 : 1.0;
            for (var j = 0; j < majorTickCollection.Count; j++)
            {
                var majorTick = majorTickCollection[j];
                // Example: StartAngle 210, SweepAngle 240, 5 majors, MinorTickCount 4 and a
                // clockwise sweep give k = 60, k2 = 15 and d = −1, so major 1 sits at −150, its
                // minors at −135, −120 and −105, and major 2 at −90.
                majorTick.Angle = -(a + d * k * j);
                if (j == majorTickCount - 1)
                    return;

                for (int i = 1; i < minorTickCount; i++)
                {
                    // Matches the creation order in CreateMinorTicks: interval j holds indices
                    // j·(MinorTickCount − 1) through j·(MinorTickCount − 1) + MinorTickCount − 2.
                    // The count check skips minors that were never created.
                    var num = j * (minorTickCount - 1) + i - 1;
                    if (minorTickCollection.Count > num)
                    {
                        var minorTick = minorTickCollection[num];
                        minorTick.Angle = -(a + d * k * j) - d * k2 * i;
                    }
                }
            }
        }

        private void UpdateTickLabels()
        {
            var majorTickCount = MajorTickCountInt;
            var minStep = Min;
            var maxStep = Max;
            var step = (maxStep - minStep) / (majorTickCount - 1);

            for (var i = 0; i < majorTickCollection.Count; i++)
            {
                var majorTick = majorTickCollection[i];
                // The last label takes Max directly instead of Min + i·step, so floating-point
                // error cannot show in the end value; example: Min 0, Max 100 and 5 majors give 0,
                // 25, 50, 75 and 100.
                var value = i == majorTickCount - 1 ? maxStep : minStep + i * step;
                // Invariant culture gives the same decimal separator on every machine, and a null
                // format prints the value in the general numeric format.
                majorTick.Label = value.ToString(TickLabelStringFormat, CultureInfo.InvariantCulture);
            }
        }

        private TickMark CreateTick()
        {
            var tickMark = new TickMark
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };

            // Each tick follows this bar's Radius through a binding, so radius changes need no
            // explicit update here.
            tickMark.SetBinding(TickMark.RadiusProperty, new Binding("Radius") { Source = this });


            return tickMark;
        }

    }
}
