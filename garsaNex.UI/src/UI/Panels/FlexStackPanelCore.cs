/*
 * Measures a stacking panel's children and turns each one into a Slot sized along the stacking
 * axis. Each child is measured with unlimited room on that axis. Its slot then starts at either
 * its desired length or an equal share of the available length, with the child's minimum and its
 * margin-inclusive maximum as bounds. If the total overflows or underfills the available length
 * and the stretch direction allows it, the given resizer shrinks or expands the slots in place
 * before the array is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using garsaNex.Core;
using garsaNex.XamlCore.Utils;

namespace garsaNex.UI.Panels
{
    internal static class FlexStackPanelCore
    {
        private static Size GetChildrenConstraint(Size availableSize, bool isHorizontal)
        {
            // Only the stacking axis is unbounded, so each child reports its natural length there
            // while the cross axis stays limited by the panel.
            return new Size(
                isHorizontal ? double.PositiveInfinity : availableSize.Width,
                !isHorizontal ? double.PositiveInfinity : availableSize.Height
                );
        }

        private static Size GetUniformSize(List<UIElement> orderedSequence, bool isHorizontal, Size availableSize)
        {
            int count = orderedSequence.Count;
            // An empty sequence returns early, so the count is never used as a zero divisor.
            if (count == 0) return new Size();
            // Only the stacking axis is split; for example, width 300 with 3 children gives each
            // 100 wide and the full height.
            return new Size(
                    isHorizontal ? availableSize.Width / count : availableSize.Width,
                    !isHorizontal ? availableSize.Height / count : availableSize.Height
                    );
        }

        private static double GetSizePart(bool isHorizontal, Size size)
        {
            return !isHorizontal ? size.Height : size.Width;
        }

        public static Slot[] Measure(List<UIElement> orderedSequence, StretchDirection stretchDirection, Orientation orientation, ISlotResizer slotResizer, Size availableSize)
        {
            var cumuDesired = new Size();
            int count = orderedSequence.Count;
            var isHorizontal = orientation == Orientation.Horizontal;
            var childAvailableSize = GetChildrenConstraint(availableSize, isHorizontal);
            var uniformSize = GetUniformSize(orderedSequence, isHorizontal, availableSize);
            var childrenVals = new Slot[count];
            for (int i = 0; i < count; i++)
            {
                var child = orderedSequence[i];
                double? minSize = null;
                double? maxSize = null;
                // Elements that are not a FrameworkElement have no Min/Max sizes, so they fall
                // back to 0 and infinity below.
                var feChild = child as FrameworkElement;
                if (feChild != null)
                {
                    var margin = feChild.Margin;
                    minSize = isHorizontal ? feChild.MinWidth : feChild.MinHeight;
                    // The margin is added to the maximum but not to the minimum.
                    maxSize = isHorizontal
                                  ? feChild.MaxWidth + margin.Width()
                                  : feChild.MaxHeight + margin.Height();
                }
                minSize = (minSize ?? 0);
                maxSize = (maxSize ?? double.PositiveInfinity);
                child.Measure(childAvailableSize);
                if (isHorizontal)
                {
                    cumuDesired.Width = cumuDesired.Width + child.DesiredSize.Width;
                    cumuDesired.Height = Math.Max(cumuDesired.Height, child.DesiredSize.Height);
                    // Under StretchDirection.Both the slot starts at the uniform share rather than
                    // the desired width, which is passed separately as well.
                    childrenVals[i] = new Slot(minSize.Value, maxSize.Value, stretchDirection == StretchDirection.Both ? uniformSize.Width : child.DesiredSize.Width, child.DesiredSize.Width, child);
                }
                else
                {
                    cumuDesired.Height = cumuDesired.Height + child.DesiredSize.Height;
                    cumuDesired.Width = Math.Max(cumuDesired.Width, child.DesiredSize.Width);
                    childrenVals[i] = new Slot(minSize.Value, maxSize.Value, stretchDirection == StretchDirection.Both ? uniformSize.Height : child.DesiredSize.Height, child.DesiredSize.Height, child);
                }
            }
            // For example, desired widths 50, 80 and 90 in 200 available add up to 220: DownOnly
            // or Both shrinks them to 200, while UpOnly leaves them at 220.
            var cumu = childrenVals.Sum(s => s.Val);
            var max = GetSizePart(isHorizontal, availableSize);
            var shrink = DoubleUtil.GreaterThan(cumu, max) && (stretchDirection == StretchDirection.DownOnly || stretchDirection == StretchDirection.Both);
            var expand = DoubleUtil.GreaterThan(max, cumu) && (stretchDirection == StretchDirection.UpOnly || stretchDirection == StretchDirection.Both);
            if (shrink)
            {
                slotResizer.ShrinkSlots(childrenVals, max);
            }
            else if (expand)
            {
                slotResizer.ExpandSlots(childrenVals, max);
            }
            return childrenVals;
        }
    }
}
