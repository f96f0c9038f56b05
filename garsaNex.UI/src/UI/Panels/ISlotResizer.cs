using System.Collections.Generic;

namespace garsaNex.UI.Panels
{
    /// <summary>
    /// Changes the slots' values so that together they come to target, each within its Min and Max.
    /// </summary>
    internal interface ISlotResizer
    {
        void ExpandSlots(IEnumerable<Slot> slots, double target);

        void ShrinkSlots(IEnumerable<Slot> slots, double target);
    }
}
