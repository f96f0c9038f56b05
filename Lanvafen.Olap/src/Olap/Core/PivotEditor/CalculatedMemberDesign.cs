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

        /// <summary>
        /// The hierarchy that the calculated member belongs to.
        /// </summary>
        [DataMember]
        public string HierarchyUniqueName { get; set; }
    }
}
