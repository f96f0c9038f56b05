using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lanvafen.Olap.Common.Utilities.Serialization;

namespace Lanvafen.Olap.Core.Metadata
{
    public class CubeDefInfo : InfoBase
    {
        public const string XmlNamespace = "Lanvafen.UILibrary.Olap";

        public CubeDefInfo()
        {
            Dimensions = new List<DimensionInfo>();
            MeasureGroups = new List<MeasureGroupInfo>();
            Measures = new List<MeasureInfo>();
            Kpis = new List<KpiInfo>();
            NamedSets = new List<NamedSetInfo>();
        }

        /// <summary>
        /// False while only the cube list entry is known, not its full metadata.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// The serialised form that this object was read from, kept to answer from a cache.
        /// </summary>
        [XmlIgnore]
        public object Tag { get; set; }

        public List<DimensionInfo> Dimensions { get; set; }

        public List<MeasureGroupInfo> MeasureGroups { get; set; }

        public List<MeasureInfo> Measures { get; set; }

        public List<KpiInfo> Kpis { get; set; }

        public List<NamedSetInfo> NamedSets { get; set; }

        public NamedSetInfo GetNamedSet(string name)
        {
            return NamedSets.FirstOrDefault(n => n.Name == name);
        }

        /// <summary>
        /// The dimension with the unique name; null when the cube has none.
        /// </summary>
        public DimensionInfo GetDimension(string uniqueName)
        {
            return Dimensions.FirstOrDefault(d => d.UniqueName == uniqueName);
        }

        /// <summary>
        /// The hierarchy with the unique name, of whichever dimension; null when the cube has none.
        /// </summary>
        public HierarchyInfo GetHierarchy(string uniqueName)
        {
            return Dimensions.SelectMany(d => d.Hierarchies).FirstOrDefault(h => h.UniqueName == uniqueName);
        }

        /// <summary>
        /// The measure with the unique name; null when the cube has none.
        /// </summary>
        public MeasureInfo GetMeasure(string uniqueName)
        {
            return Measures.FirstOrDefault(m => m.UniqueName == uniqueName);
        }

        public string Serialize()
        {
            return XmlSerializationUtility.Obj2XmlStr(this, XmlNamespace);
        }

        public static CubeDefInfo Deserialize(string xml)
        {
            return XmlSerializationUtility.XmlStr2Obj<CubeDefInfo>(xml);
        }
    }
}
