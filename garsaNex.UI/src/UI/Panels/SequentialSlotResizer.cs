using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.Core;

namespace garsaNex.UI.Panels
{
    /// <summary>
    /// This class is called for FlexStackPanel to *stretch* children if slots are not filled. 
    /// <para>This one applies a strategy where, last item gets max size, then if it has room left
    /// then it also passes some to the previous element and so on until it gets all the available space
    /// distributed.</para>
    /// </summary>
    internal class SequentialSlotResizer : ISlotResizer
    {
        public void ExpandSlots(IEnumerable<Slot> slots, double target)
        {
            // Reversed so the last child is filled first, then the one before it, and so on.
            var available = slots.Reverse().ToList();
            // Verify if all are at proper size
            var maximum = available.Sum(s => s.Max);
            if (maximum < target)
            {
                foreach (var s in available)
                    s.Val = s.Max;
                return;
            }
            var cumu = available.Sum(s => s.Val);
            foreach (var slot in available)
            {
                // Each slot takes the smaller of the remaining gap and its own headroom below Max.
                var left = Math.Min(target - cumu, slot.Max - slot.Val);
                slot.Val += left;
                cumu += left;
                if (DoubleUtil.AreClose(cumu, target)) break;
            }
        }

        /// <summary>
        /// Same order as expanding: the last child gives up space first, down to its Min, before
        /// earlier children shrink.
        /// </summary>
        public void ShrinkSlots(IEnumerable<Slot> slots, double target)
        {
            var available = slots.Reverse().ToList();
            // Verify if all are at proper size
            var minimum = available.Sum(s => s.Min);
            if (minimum > target)
            {
                foreach (Slot s in available)
                    s.Val = s.Min;
                return;
            }
            var cumu = available.Sum(s => s.Val);
            foreach (var slot in available)
            {
                // Takes the smaller of the remaining excess and what this slot can give before it
                // reaches Min.
                var left = Math.Min(cumu - target, slot.Val - slot.Min);
                slot.Val -= left;
                cumu -= left;
                if (DoubleUtil.AreClose(cumu, target)) break;
            }
        }
    }
}
