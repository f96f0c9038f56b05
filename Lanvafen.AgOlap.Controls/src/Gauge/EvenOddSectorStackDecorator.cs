/*
 * Turns one EvenOddSectorOptions value, attached to a RoundSectorStackControl, into a run of
 * alternating RoundSector items in that control's Sectors collection. Setting the attached
 * property fires the change callback, which splits the control's Min to Max range into Count
 * periods and adds two sectors per period, the first styled with the "1" brushes and the second
 * with the "2" brushes.
 */
using System.Windows;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    public class EvenOddSectorOptions
    {
        public int Count { get; set; }
        public System.Windows.Media.Brush Fill1 { get; set; }
        public System.Windows.Media.Brush Fill2 { get; set; }
        /// <summary>
        /// Fraction of each period given to the first sector of the pair; the second takes the
        /// rest, so 0.75 gives a 3:1 split.
        /// </summary>
        public double First2SecondRatio { get; set; }
        public System.Windows.Media.Brush Stroke1 { get; set; }
        public System.Windows.Media.Brush Stroke2 { get; set; }
        public double StrokeThickness { get; set; }
            public double Thickness { get; set; }
    }

    public static class EvenOddSectorStackDecorator
    {
        public static readonly DependencyProperty EvenOddSectorOptionsProperty =
         DependencyProperty.RegisterAttached("EvenOddSectorOptions", typeof(EvenOddSectorOptions), typeof(EvenOddSectorStackDecorator),
             new PropertyMetadata(null, OnIsEnabledPropertyChanged));

        public static EvenOddSectorOptions GetEvenOddSectorOptions(UIElement element)
        {
            return (EvenOddSectorOptions)element.GetValue(EvenOddSectorOptionsProperty);
        }

        public static void SetEvenOddSectorOptions(UIElement element, EvenOddSectorOptions value)
        {
            element.SetValue(EvenOddSectorOptionsProperty, value);
        }

        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast means the attached property may only be set on a RoundSectorStackControl;
            // on any other element it throws InvalidCastException.
            var sectorStack = (RoundSectorStackControl)d;
            var options = (EvenOddSectorOptions)e.NewValue;

            if (options != null)
            {
                // Example: Min 0, Max 100 and Count 5 give k = 20; with a ratio of 0.75, l1 = 15
                // and l2 = 5, so ten sectors alternate 15, 5 and together sum to Max − Min.
                var k = (sectorStack.Max - sectorStack.Min) / options.Count;
                var l1 = options.First2SecondRatio * k;
                var l2 = k - l1;
                for (int i = 0; i < 2 * options.Count; i++)
                {
                    var isEvenOdd = i % 2 == 0;
                    var sector = new RoundSector
                                     {
                                         Fill = isEvenOdd ? options.Fill1 : options.Fill2,
                                         Stroke = isEvenOdd ? options.Stroke1 : options.Stroke2,
                                         Thickness = options.Thickness,
                                         StrokeThickness = options.StrokeThickness,
                                         Length = isEvenOdd ? l1 : l2
                                     };

                    // Sectors are appended after whatever the collection already holds, and the
                    // stack control then scales all lengths to its sweep angle.
                    sectorStack.Sectors.Add(sector);
                }
            }
        }
    }
}
