using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A calculated named set of the layout, found by Name in the layout's calculated set list.
    /// </summary>
    public class CalculatedNamedSet_AreaItemWrapper : Calculated_AreaItemWrapper
    {
        public CalculatedNamedSet_AreaItemWrapper()
        {
        }

        public CalculatedNamedSet_AreaItemWrapper(CalculatedNamedSetInfo setInfo)
        {
            Name = setInfo.Name;
            Caption = setInfo.Name;
        }
    }
}
