/*
 * A data area item over one cube measure, found by UniqueName; GetMeasureItemOrder also takes that
 * unique name to place the measure in its order.
 */
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Wrappers
{
    public class Measure_AreaItemWrapper : AreaItemWrapper
    {
        public Measure_AreaItemWrapper()
        {
        }

        public Measure_AreaItemWrapper(MeasureInfo measureInfo)
        {
            UniqueName = measureInfo.UniqueName;
            Caption = measureInfo.Caption;
        }

        public string UniqueName { get; set; }

        protected override InfoBase FindInfo(CubeDefInfo cube)
        {
            return cube.GetMeasure(UniqueName);
        }
    }
}
