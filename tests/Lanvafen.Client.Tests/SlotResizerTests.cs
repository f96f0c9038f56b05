/*
 * Checks the two slot resizers on arrays from the Slots helper, where each slot starts at its
 * given value, with a minimum of 0 and no maximum unless given. FairSlotResizer spreads a change
 * over the slots that can still move; SequentialSlotResizer takes it from the last slots first.
 */
using System.Linq;
using garsaNex.UI.Panels;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class SlotResizerTests
    {
        private static Slot[] Slots(double[] values, double[] mins = null, double[] maxs = null)
        {
            return values.Select((v, i) => new Slot(mins == null ? 0 : mins[i], maxs == null ? double.PositiveInfinity : maxs[i], v, v, null)).ToArray();
        }

        private static double[] Values(Slot[] slots)
        {
            return slots.Select(s => s.Val).ToArray();
        }

        [Fact]
        public void FairSlotResizer_SharesEvenly_AndACappedSlotLeavesItsShareToTheOthers()
        {
            var resizer = new FairSlotResizer();

            var slots = Slots(new double[] { 10, 20, 60 });
            resizer.ExpandSlots(slots, 120);
            // Growing 90 to 120 lifts the two smaller slots to a common 30, that is (120 − 60) /
            // 2, and leaves 60 alone.
            Assert.Equal(new double[] { 30, 30, 60 }, Values(slots));

            slots = Slots(new double[] { 10, 20, 60 }, maxs: new double[] { 25, 100, 100 });
            resizer.ExpandSlots(slots, 120);
            // The first slot stops at 25, so its unmet 5 goes to the second: 25 + 35 + 60 = 120.
            Assert.Equal(new double[] { 25, 35, 60 }, Values(slots));

            slots = Slots(new double[] { 10, 50, 60 }, mins: new double[] { 0, 0, 45 });
            resizer.ShrinkSlots(slots, 90);
            // Shrinking 120 to 90 would level the two larger slots to 40 each; the minimum holds
            // the third at 45, so the second drops to 35.
            Assert.Equal(new double[] { 10, 35, 45 }, Values(slots));

            slots = Slots(new double[] { 10, 20 }, maxs: new double[] { 15, 30 });
            resizer.ExpandSlots(slots, 100);
            // Both slots reach their maximum first, so the total stays at 45, short of 100.
            Assert.Equal(new double[] { 15, 30 }, Values(slots));
        }

        [Fact]
        public void SequentialSlotResizer_GrowsAndShrinksTheLastSlotsFirst()
        {
            var resizer = new SequentialSlotResizer();

            var slots = Slots(new double[] { 10, 20, 30 }, maxs: new double[] { 40, 40, 40 });
            resizer.ExpandSlots(slots, 100);
            // Growing 60 to 100 fills the last slot to 40, then the middle to 40, and the first
            // takes the remaining 10.
            Assert.Equal(new double[] { 20, 40, 40 }, Values(slots));

            slots = Slots(new double[] { 30, 30, 30 }, mins: new double[] { 10, 10, 10 });
            resizer.ShrinkSlots(slots, 50);
            Assert.Equal(new double[] { 30, 10, 10 }, Values(slots));

            slots = Slots(new double[] { 30, 30 }, mins: new double[] { 20, 20 });
            resizer.ShrinkSlots(slots, 10);
            // 60 cannot reach 10: both slots stop at their minimum of 20.
            Assert.Equal(new double[] { 20, 20 }, Values(slots));
        }
    }
}
