/*
 * A cube dimension and its hierarchies; the list starts empty so that CubeDefInfo.GetHierarchy can
 * search every dimension.
 */
using System.Collections.Generic;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    public class DimensionInfo : InfoBase
    {
        public DimensionInfo()
        {
            Hierarchies = new List<HierarchyInfo>();
        }

        public DimensionInfoTypeEnum DimensionType { get; set; }

        public List<HierarchyInfo> Hierarchies { get; set; }
    }
}
