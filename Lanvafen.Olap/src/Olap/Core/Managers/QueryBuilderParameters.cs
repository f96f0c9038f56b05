using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// What a query is built from: the cube (or a sub-cube), the items of the four areas, the
    /// calculations and the designer settings.
    /// </summary>
    public class QueryBuilderParameters
    {
        public string CubeName { get; set; }

        public string SubCube { get; set; }

        public MDXDesignerSettingWrapper MdxDesignerSetting { get; set; }

        public List<AreaItemWrapper> AreaWrappersRows { get; set; }

        public List<AreaItemWrapper> AreaWrappersColumns { get; set; }

        public List<AreaItemWrapper> AreaWrappersFilter { get; set; }

        public List<AreaItemWrapper> AreaWrappersData { get; set; }

        public List<CalcMemberInfo> CalculatedMembers { get; set; }

        public List<CalculatedNamedSetInfo> CalculatedNamedSets { get; set; }

        public List<NamedSetInfo> NamedSets { get; set; }

        /// <summary>
        /// The hierarchies that an area item stands for.
        /// </summary>
        public IEnumerable<string> GetHierarchies(AreaItemWrapper areaItemWrapper)
        {
            var hierarchies = new List<string>();
            MdxBuilderHelper.LoadHierarchies(hierarchies, areaItemWrapper, this);
            return hierarchies;
        }
    }
}
