namespace garsaNex.UI.Panels
{
    /// <summary>
    /// The length a FlexStackPanel gives one child along its axis: Val, kept between Min and Max by
    /// the slot resizers, next to the child's desired length. The child (a UIElement) is held as an
    /// object, so the slots and resizers use no UI type.
    /// </summary>
    internal class Slot
    {
        public Slot(double min, double max, double val, double desired, object element)
        {
            Min = min;
            Max = max;
            Val = val;
            Desired = desired;
            Element = element;
        }

        public double Min { get; private set; }

        public double Max { get; private set; }

        public double Val { get; set; }

        public double Desired { get; private set; }

        public object Element { get; private set; }
    }
}
