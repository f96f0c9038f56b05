/*
 * Allocation (0, the default) or Increment form of a written value.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum WritebackValueAllocationType
    {
        Allocation,
        Increment
    }
}
