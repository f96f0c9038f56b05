using System.Xml.Serialization;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// One condition of a level filter: a top, value or label filter, or a logical group of them.
    /// </summary>
    [XmlInclude(typeof(Top_FilterWrapper))]
    [XmlInclude(typeof(Value_FilterWrapper))]
    [XmlInclude(typeof(Label_FilterWrapper))]
    [XmlInclude(typeof(LogicalOperation_FilterWrapper))]
    public abstract class FilterWrapperBase
    {
    }
}
