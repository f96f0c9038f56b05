/*
 * Lays children out in a single line. MeasureOverride sorts the children by OrderIndex and has
 * FlexStackPanelCore turn them into sized slots along the orientation, using the shared resizer.
 * It then walks the slots to mark overflow and add up the desired size. ArrangeOverride reuses
 * those slots and the IsOverflowed flags that measure wrote, so it depends on measure having run
 * first. The slots array is the state the two passes share.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using garsaNex.Behaviors.OrderableBehavior;
using garsaNex.Core;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;

namespace garsaNex.UI.Panels
{
    /// <summary>
    /// Stacks its children in StackPanelOrderAdvisor's OrderIndex order, stretching or shrinking
    /// them to the available length as StretchDirection allows. With IsOverflowEnabled, the children
    /// that still lie past the available length get IsOverflowed and no room.
    /// </summary>
    public class FlexStackPanel : Panel
    {
        /// <summary>
        /// Attached and written only by the panel during measure; outside code gets a public getter
        /// but no setter.
        /// </summary>
        public static readonly DependencyProperty IsOverflowedProperty =
            DependencyPropertyManager.RegisterAttached("IsOverflowed", typeof(bool), typeof(FlexStackPanel), new PropertyMetadata(false));

        /// <summary>
        /// Changing this or the two properties below invalidates measure, which recomputes the
        /// slots and the overflow flags.
        /// </summary>
        public static readonly DependencyProperty IsOverflowEnabledProperty =
            DependencyPropertyManager.Register("IsOverflowEnabled", typeof(bool), typeof(FlexStackPanel),
                new PropertyMetadata(true, DP.Callback<FlexStackPanel>(p => p.InvalidateMeasure)));

        public static readonly DependencyProperty StretchDirectionProperty =
            DependencyPropertyManager.Register("StretchDirection", typeof(StretchDirection), typeof(FlexStackPanel),
                new PropertyMetadata(StretchDirection.Both, DP.Callback<FlexStackPanel>(p => p.InvalidateMeasure)));

        public static readonly DependencyProperty OrientationProperty =
            DependencyPropertyManager.Register("Orientation", typeof(Orientation), typeof(FlexStackPanel),
                new PropertyMetadata(Orientation.Horizontal, DP.Callback<FlexStackPanel>(p => p.InvalidateMeasure)));

        /// <summary>
        /// One resizer instance serves every FlexStackPanel.
        /// </summary>
        private static readonly ISlotResizer SlotResizer = new SequentialSlotResizer();

        /// <summary>
        /// Starts empty, so an arrange before any measure positions nothing. Each measure replaces
        /// it.
        /// </summary>
        private Slot[] _slots = new Slot[0];

        public bool IsOverflowEnabled
        {
            get { return (bool)GetValue(IsOverflowEnabledProperty); }
            set { SetValue(IsOverflowEnabledProperty, value); }
        }

        public StretchDirection StretchDirection
        {
            get { return (StretchDirection)GetValue(StretchDirectionProperty); }
            set { SetValue(StretchDirectionProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public static bool GetIsOverflowed(UIElement element)
        {
            return (bool)element.GetValue(IsOverflowedProperty);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var isHorizontal = Orientation == Orientation.Horizontal;
            var length = isHorizontal ? availableSize.Width : availableSize.Height;
            // Unbounded room has nothing to stretch to, so the children keep their desired lengths.
            var direction = double.IsInfinity(length) ? StretchDirection.DownOnly : StretchDirection;
            // OrderBy is stable, so children with equal OrderIndex keep their order in Children.
            var children = Children.Cast<UIElement>().OrderBy(StackPanelOrderAdvisor.GetOrderIndex).ToList();
            _slots = FlexStackPanelCore.Measure(children, direction, Orientation, SlotResizer, availableSize);

            double offset = 0;
            // The largest cross-axis desired size among the children that fit; overflowed children
            // leave it alone.
            double across = 0;
            var isOverflowed = false;
            // With length 100 and slot values 40, 50 and 30, the first two fit at offsets 40 and
            // 90. 90 + 30 = 120 exceeds 100, so the third overflows and the panel desires 90. With
            // unbounded length nothing exceeds it, and with IsOverflowEnabled off every child
            // counts, so the result can pass the available length.
            foreach (var slot in _slots)
            {
                var child = (UIElement)slot.Element;
                // Once one child lies past the end, it and all after it overflow.
                isOverflowed = isOverflowed || IsOverflowEnabled && DoubleUtil.GreaterThan(offset + slot.Val, length);
                // Every child gets the flag on each pass, so a child that fits again after a
                // resize is cleared.
                child.SetValue(IsOverflowedProperty, isOverflowed);
                if (isOverflowed) continue;
                offset += slot.Val;
                across = Math.Max(across, isHorizontal ? child.DesiredSize.Height : child.DesiredSize.Width);
            }
            // Only the children that fit add to the desired size, along the axis and across it.
            return isHorizontal ? new Size(offset, across) : new Size(across, offset);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var isHorizontal = Orientation == Orientation.Horizontal;
            double offset = 0;
            foreach (var slot in _slots)
            {
                var child = (UIElement)slot.Element;
                // An overflowed child is arranged into an empty rectangle at the origin, so it
                // takes no room in the line.
                if (GetIsOverflowed(child))
                {
                    child.Arrange(new Rect());
                    continue;
                }
                // Each slot gets its measured length along the axis and the panel's whole cross
                // size. The slots are walked in measure's order, so the offsets match what measure
                // counted.
                child.Arrange(isHorizontal
                    ? new Rect(offset, 0, slot.Val, finalSize.Height)
                    : new Rect(0, offset, finalSize.Width, slot.Val));
                offset += slot.Val;
            }
            return finalSize;
        }
    }
}
