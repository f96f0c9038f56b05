using System.Runtime.Serialization;

namespace Lanvafen.Olap.Core.PivotEditor
{
    /// <summary>
    /// A member property (by caption) of a hierarchy that the pivot editor shows beside the members.
    /// </summary>
    [DataContract]
    public class CustomPropertyDesign
    {
        [DataMember]
        public string Hierarchy { get; set; }

        [DataMember]
        public string PropertyName { get; set; }
    }
}
