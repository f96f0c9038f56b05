using System.Runtime.Serialization;

namespace Lanvafen.Olap.Core.PivotEditor
{
    [DataContract]
    public class MdxSliceItem
    {
        [DataMember]
        public string MemberUniqueName { get; set; }
    }
}
