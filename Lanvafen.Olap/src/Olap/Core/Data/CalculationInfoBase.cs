using System.Xml.Serialization;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A calculation of a layout (a calculated member or a calculated named set): its MDX name and
    /// its expression.
    /// </summary>
    [XmlInclude(typeof(CalcMemberInfo))]
    [XmlInclude(typeof(CalculatedNamedSetInfo))]
    public abstract class CalculationInfoBase : IMdxSupport
    {
        public string Name { get; set; }

        public string Expression { get; set; }

        public string ToMdxString()
        {
            return Name;
        }
    }
}
