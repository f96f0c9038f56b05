/*
 * Draws a horizontal progress indicator inside a templated track, sizing and placing it from
 * Minimum, Maximum, Value and the track's actual width. Every change to the range values or to the
 * track's size goes through SetProgressBarIndicatorLength, which does nothing until
 * OnApplyTemplate has found both the Track and Indicator parts. Ranges fall into four cases:
 * empty, crossing zero, all non-negative and all non-positive. In the crossing case the bar is
 * anchored at zero and grows left or right from it.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// Progress bar that also draws ranges crossing or below zero.
    /// </summary>
    public class ProgressBarEx : RangeBase
    {
        #region members...

        /// <summary>
        /// Template part named Indicator; its Width, Margin and alignment are rewritten on every
        /// recompute.
        /// </summary>
        private FrameworkElement _indicator;

        /// <summary>
        /// Template part named Track; its ActualWidth is the scale for every indicator size.
        /// </summary>
        private FrameworkElement _track;

        #endregion

        public ProgressBarEx()
        {
            DefaultStyleKey = typeof(ProgressBarEx);
        }

        #region methods...

        /// <summary>
        /// Unhooks the old track before taking new template parts, so a reapplied template leaves
        /// no stale SizeChanged handler.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_track != null)
                _track.SizeChanged -= OnTrackSizeChanged;

            // If either part is absent from the template, the indicator stays unsized until a
            // template with both is applied.
            _track = (FrameworkElement)GetTemplateChild("Track");
            _indicator = (FrameworkElement)GetTemplateChild("Indicator");
            if (_track != null)
                _track.SizeChanged += OnTrackSizeChanged;
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            // Each range change recomputes after the base handler has run, so Minimum, Maximum and
            // Value are already current.
            base.OnMinimumChanged(oldMinimum, newMinimum);
            SetProgressBarIndicatorLength();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            SetProgressBarIndicatorLength();
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            SetProgressBarIndicatorLength();
        }

        private void OnTrackSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetProgressBarIndicatorLength();
        }

        /// <summary>
        /// Width never goes under 1.0, so the indicator stays visible. A range with max &lt;= min
        /// fills the whole track.
        /// </summary>
        private void SetProgressBarIndicatorLength()
        {
            if (_track == null || _indicator == null)
                return;

            double min = Minimum;
            double max = Maximum;
            double value = Value;
            // Alignment and margin are reset first so nothing carries over from an earlier case,
            // such as the right alignment used for all-negative ranges.
            _indicator.HorizontalAlignment = HorizontalAlignment.Left;
            _indicator.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
            var trackWidth = _track.ActualWidth;
            if (max <= min)
            {
                _indicator.Width = Math.Max(trackWidth, 1.0);
            }
            else if (min < 0.0 && max > 0.0)
            {
                // Example: min -50, max 150, value 30, track 200 gives 30/200 = 0.15, so the width
                // is 30.
                var indicator = Math.Abs(value / (max - min));
                _indicator.Width = Math.Max(indicator * trackWidth, 1.0);
                // When the value equals min, the margin stays zero and the bar starts at the left
                // edge.
                if (!value.Equals(min))
                {

                    // With min -50 and max 150, tmp is 50/200 = 0.25 and lft is 50, so zero sits
                    // 50 from the left. A value of 30 gives a left margin of 50. A value of -20
                    // gives a width of 20 and a margin of 30, so the bar ends at zero.
                    var tmp = Math.Min(Math.Abs(min), Math.Abs(max)) / (max - min);
                    var lft = tmp * trackWidth;
                    // With |min| larger, zero is at trackWidth - lft, measured from the right.
                    _indicator.Margin = Math.Abs(max) >= Math.Abs(min)
                                            ? (value >= 0.0 ? new Thickness(lft, 0, 0, 0) : new Thickness(lft - _indicator.Width, 0, 0, 0))
                                            : (value >= 0.0 ? new Thickness(trackWidth - lft, 0, 0, 0) : new Thickness(trackWidth - lft - _indicator.Width, 0, 0, 0));
                }
            }
            else if (min >= 0.0 && max > 0.0)
            {
                // Example: min 0, max 100, value 25, track 200 gives 0.25 × 200 = 50.
                var indicator = (value - min) / (max - min);
                _indicator.Width = Math.Max(indicator * trackWidth, 1.0);
            }
            else if (min < 0.0 && max <= 0.0)
            {
                // Right alignment makes the bar grow leftward from the right edge, where max sits.
                _indicator.HorizontalAlignment = HorizontalAlignment.Right;
                // Example: min -100, max -20, value -60 gives (60-20)/(100-20) = 0.5, so the width
                // is 100 on a 200-wide track.
                var indicatorSize = (Math.Abs(value) - Math.Abs(max))/(Math.Abs(min) - Math.Abs(max));
                _indicator.Width = Math.Max(indicatorSize*trackWidth, 1.0);
            }
        }

        #endregion
    }
}
