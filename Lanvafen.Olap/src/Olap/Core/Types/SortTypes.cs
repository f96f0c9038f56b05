/*
 * Asc is 0, Desc and its alias Descending 1, so None follows as 2.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum SortTypes
    {
        Asc,
        Desc,
        Descending = Desc,
        None
    }
}
