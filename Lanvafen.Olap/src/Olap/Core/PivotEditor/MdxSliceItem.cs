/*
 * Holds a member by unique name and caption, with its hierarchy; the DataContract attributes let a
 * data contract serializer write and read all three.
 */
using System.Runtime.Serialization;

namespace Lanvafen.Olap.Core.PivotEditor
{
    [DataContract]
    public class MdxSliceItem
    {
        [DataMember]
        public string MemberUniqueName { get; set; }

        [DataMember]
        public string MemberCaption { get; set; }

        /// <summary>
        /// The hierarchy of the member.
        /// </summary>
        [DataMember]
        public string HierarchyUniqueName { get; set; }
    }
}
