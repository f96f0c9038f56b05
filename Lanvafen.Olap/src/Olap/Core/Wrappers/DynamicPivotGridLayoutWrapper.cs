using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A stored report of the Silverlight pivot grid: its pages' layouts.
    /// </summary>
    public class DynamicPivotGridLayoutWrapper
    {
        public DynamicPivotGridLayoutWrapper()
        {
            MdxLayoutItems = new List<MdxLayoutWrapper>();
        }

        public List<MdxLayoutWrapper> MdxLayoutItems { get; set; }
    }
}
