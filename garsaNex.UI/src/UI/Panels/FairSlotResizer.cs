/*
 * Spreads a target length over slots as evenly as their bounds allow: expanding raises the
 * smallest slots first, and shrinking trims the largest first. Each pass finds the run of slots
 * that can share the remaining target equally and gives each the share, clamped to its bound.
 * Clamped slots are dropped, their value is taken off the target, and the pass repeats. Slots are
 * changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garsaNex.Core;

namespace garsaNex.UI.Panels
{
    internal class FairSlotResizer : ISlotResizer
    {
        public void ExpandSlots(IEnumerable<Slot> slots, double target)
        {
            // Ascending order lets the backward scan find the largest group of small slots that
            // can rise to one common value while bigger slots keep theirs.
            var available = slots.OrderBy(v => v.Val).ToList();
            // Verify if all are at proper size
            var maximum = available.Sum(s => s.Max);
            if (maximum < target)
            {
                foreach (var s in available)
                    s.Val = s.Max;
                return;
            }
            do
            {
                var cumu = target;
                for (var i = available.Count - 1; i >= 0; i--)
                {
                    var slot = available[i];
                    // The first i+1 slots can share cumu only if the share is at least the largest
                    // of them. For example, with 10, 20, 50 and target 120: at i=2, 150 > 120, so
                    // cumu becomes 70; at i=1, 40 <= 70, so slots 0 and 1 both become 35.
                    if (slot.Val * (i + 1) <= cumu)
                    {
                        var part = cumu / (i + 1);
                        var done = true;
                        // Walking k downward keeps RemoveAt from shifting slots not yet visited.
                        for (var k = i; k >= 0; k--)
                        {
                            var s = available[k];
                            s.Val = Math.Min(s.Max, part);
                            if (DoubleUtil.AreClose(part, s.Val)) continue;
                            target -= s.Val;
                            done = false;
                            available.RemoveAt(k);
                        }
                        if (done) return;
                        break;
                    }
                    cumu -= slot.Val;
                }
            } while (available.Count > 0);
        }

        public void ShrinkSlots(IEnumerable<Slot> slots, double target)
        {
            var available = slots.OrderBy(v => v.Val).ToList();
            // Verify if all are at proper size
            var minimum = available.Sum(s => s.Min);
            if (minimum > target)
            {
                foreach (Slot s in available)
                    s.Val = s.Min;
                return;
            }
            do
            {
                var cumu = target;
                for (var i = 0; i < available.Count; i++)
                {
                    var slot = available[i];
                    // Slots i onward can share cumu only if the share is no more than the smallest
                    // of them. For example, 10, 40, 50 with target 60 keeps the 10 and sets the
                    // other two to 25.
                    if (slot.Val * (available.Count - i) >= cumu)
                    {
                        var part = cumu / (available.Count - i);
                        var done = true;
                        for (var k = i; k < available.Count; k++)
                        {
                            var s = available[k];
                            s.Val = Math.Max(s.Min, part);
                            if (DoubleUtil.AreClose(part, s.Val)) continue;
                            target -= s.Val;
                            done = false;
                            available.RemoveAt(k);
                            // Stepping back keeps the slot that moved into index k from being
                            // skipped.
                            k--;
                        }
                        if (done) return;
                        break;
                    }
                    cumu -= slot.Val;
                }
            } while (available.Count > 0);
        }
    }
}
