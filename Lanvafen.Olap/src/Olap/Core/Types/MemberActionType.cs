/*
 * Declares four member actions; their values follow declaration order, Expand being zero.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum MemberActionType
    {
        Expand,
        Collapse,
        DrillDown,
        AddWithDetails
    }
}
