using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.MemberChoice;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// The member choice of a hierarchy or level: the selection tree and the MDX set it stands
    /// for.
    /// </summary>
    public class MembersFilter
    {
        public MembersFilter()
        {
        }

        public MembersFilter(string filterSet, bool isUsed)
        {
            Set = filterSet;
            IsUsed = isUsed;
        }

        [JsonProperty("isUsed")]
        public bool IsUsed { get; set; }

        [JsonProperty("set")]
        public string Set { get; set; }

        [JsonProperty("selectionNodes")]
        public List<MemberChoiceTreeNode> SelectionNodes { get; set; }

        [JsonProperty("isMutliSelection")]
        public bool IsMutliSelection { get; set; }
    }
}
