/*
 * Expand or Collapse; an unset field reads as Expand, 0.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum ExpandType
    {
        Expand,
        Collapse
    }
}
