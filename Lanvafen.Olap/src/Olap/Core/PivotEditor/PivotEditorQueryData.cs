/*
 * Serializable description of one pivot query: the cube and connection, the column and row sets as
 * MDX text, an optional sub-cube query, slicer members, calculated members, and custom property
 * names keyed by hierarchy unique name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Lanvafen.Olap.Core.PivotEditor
{
    [DataContract]
    public class PivotEditorQueryData
    {
        [DataMember]
        public List<CalculatedMemberDesign> CalculatedItems { get; set; }
        [DataMember]
        public string ColumnMdxSelect { get; set; }
        [DataMember]
        public string ConnectionString { get; set; }
        [DataMember]
        public string CubeName { get; set; }
        [DataMember]
        public Dictionary<string, List<string>> CustomProperties { get; set; }
        [DataMember]
        public string RowMdxSelect { get; set; }
        [DataMember]
        public List<MdxSliceItem> Slicer { get; set; }
        [DataMember]
        public string SubCubeMdxSelect { get; set; }
    }
}
