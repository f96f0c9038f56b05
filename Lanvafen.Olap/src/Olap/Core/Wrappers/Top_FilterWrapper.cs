using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The first or last Count members (or percent, or sum) by the measure MeasureUniqueName.
    /// </summary>
    public class Top_FilterWrapper : FilterWrapperBase
    {
        public TopFilterTypes FilterType { get; set; }

        public int Count { get; set; }

        public TopFilterTargetTypes FilterTarget { get; set; }

        public string MeasureUniqueName { get; set; }
    }
}
