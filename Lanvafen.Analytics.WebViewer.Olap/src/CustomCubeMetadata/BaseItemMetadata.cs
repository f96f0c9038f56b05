using System.Xml.Serialization;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// An item of a layout area. Each subclass writes its Type to JSON as "type", the name by which
    /// LayoutMetadataConverter picks the subclass back; XmlSerializer knows the subclasses listed
    /// here.
    /// </summary>
    [XmlInclude(typeof(Hierarchy))]
    [XmlInclude(typeof(Level))]
    [XmlInclude(typeof(Measure))]
    [XmlInclude(typeof(KpiItem))]
    [XmlInclude(typeof(SetInfo))]
    [XmlInclude(typeof(CalculatedMember))]
    [XmlInclude(typeof(CalculatedNamedSet))]
    [XmlInclude(typeof(ValuesItemQueryDesigner))]
    public abstract class BaseItemMetadata
    {
        public abstract string Type { get; }
    }
}
