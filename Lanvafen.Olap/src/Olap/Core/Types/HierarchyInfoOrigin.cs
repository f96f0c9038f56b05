/*
 * Where a hierarchy comes from; UserHierarchy is the zero default.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum HierarchyInfoOrigin
    {
        UserHierarchy,
        AttributeHierarchy,
        ParentChildHierarchy
    }
}
