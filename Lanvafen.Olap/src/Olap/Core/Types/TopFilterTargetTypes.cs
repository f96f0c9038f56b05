/*
 * What a top filter counts; Items, 0, is the default.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum TopFilterTargetTypes
    {
        Items,
        Percent,
        Sum,
        AllRows,
        CurrentRow,
        LastMember
    }
}
