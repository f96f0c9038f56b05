/*
 * Holds one node of a JSON member-selection tree: a member unique name, three flags for whether
 * the member itself, its children or its descendants are selected, and nested child nodes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lanvafen.Analytics.WebViewer.Olap.MemberChoice
{
    public class MemberChoiceTreeNode
    {
        /// <summary>
        /// Leaves every flag, UniqueName and ChildNodes null.
        /// </summary>
        public MemberChoiceTreeNode()
        {
        }


        public MemberChoiceTreeNode(string uniqueName)
        {
            UniqueName = uniqueName;
        }

        /// <summary>
        /// Null flags are left out of the JSON, so an unset flag stays distinct from an explicit
        /// false.
        /// </summary>
        [JsonProperty("selectedSelf", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Self
        {
            get;
            set;
        }

        [JsonProperty("selectedChildren", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Children
        {
            get;
            set;
        }

        [JsonProperty("selectedDescendants", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Descendants
        {
            get;
            set;
        }

        [JsonProperty("childNodes")]
        public List<MemberChoiceTreeNode> ChildNodes
        {
            get;
            set;
        }

        [JsonProperty("uniqueName", NullValueHandling = NullValueHandling.Ignore)]
        public string UniqueName
        {
            get;
            set;
        }
    }
}
