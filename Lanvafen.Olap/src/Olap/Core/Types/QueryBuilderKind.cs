/*
 * Query builder choice; an unset value is Default, 0.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum QueryBuilderKind
    {
        Default,
        Excel,
        Nested,
        Improved
    }
}
