/*
 * Query kinds 0 to 4; an unset value means Select.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum QueryTypes
    {
        Select,
        Update,
        CommitTransaction,
        RollbackTransaction,
        DrillThrough
    }
}
