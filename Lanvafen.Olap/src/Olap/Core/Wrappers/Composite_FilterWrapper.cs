using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// Every filter of one area item: its member choice, its data filter and its per-level filters.
    /// </summary>
    public class Composite_FilterWrapper
    {
        public Composite_FilterWrapper()
        {
            MembersFilter = new Members_FilterWrapper();
            Filter = new Filter_FilterWrapper();
            Filters = new List<LevelFilter_FilterWrapper>();
        }

        public bool IsUsed { get; set; }

        public Members_FilterWrapper MembersFilter { get; set; }

        public Filter_FilterWrapper Filter { get; set; }

        public List<LevelFilter_FilterWrapper> Filters { get; set; }
    }
}
