/*
 * Area item kinds; Measure (5) is a value separate from Measure_AreaItemWrapper (1).
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum AreaItemWrapperType
    {
        Hierarchy_AreaItemWrapper,
        Measure_AreaItemWrapper,
        Values_AreaItemWrapper,
        CalculatedMember_AreaItemWrapper,
        CalculatedNamedSet_AreaItemWrapper,
        Measure
    }
}
