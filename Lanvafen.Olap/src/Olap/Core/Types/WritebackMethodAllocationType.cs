/*
 * Equal (0, the default) or Weighted spreading of a written value.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum WritebackMethodAllocationType
    {
        Equal,
        Weighted
    }
}
