using System.Runtime.Serialization;

namespace Lanvafen.Olap.Core.PivotEditor
{
    [DataContract]
    public class CalculatedMemberDesign
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Expression { get; set; }
    }
}
