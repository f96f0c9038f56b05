/*
 * Subset kinds All, Top and Bottom; All is the zero default.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum SubsetTypes
    {
        All,
        Top,
        Bottom
    }
}
