/*
 * Drill-down mode Full or Base; unset fields read as Full.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum DrillDownMode
    {
        Full,
        Base
    }
}
