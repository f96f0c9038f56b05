using System.Collections.Generic;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The filters on the members of one level (Level null: on the leaves of the hierarchy).
    /// </summary>
    public class LevelFilter_FilterWrapper
    {
        public LevelFilter_FilterWrapper()
        {
            Filters = new List<FilterWrapperBase>();
        }

        public LevelInfo Level { get; set; }

        public List<FilterWrapperBase> Filters { get; set; }
    }
}
