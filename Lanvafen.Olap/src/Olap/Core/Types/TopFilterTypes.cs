/*
 * Top (0, the default) or Bottom end for a top filter.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum TopFilterTypes
    {
        Top,
        Bottom
    }
}
