using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A calculated member of the layout, found by Name in the layout's calculated member list.
    /// </summary>
    public class CalculatedMember_AreaItemWrapper : Calculated_AreaItemWrapper
    {
        public CalculatedMember_AreaItemWrapper()
        {
        }

        public CalculatedMember_AreaItemWrapper(CalcMemberInfo memberInfo)
        {
            Name = memberInfo.Name;
            Caption = memberInfo.Name;
        }
    }
}
