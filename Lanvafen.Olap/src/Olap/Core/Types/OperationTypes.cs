/*
 * Joins for filter groups; upper-case AND and OR alias And (0) and Or (1).
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum OperationTypes
    {
        And,
        Or,
        Except,
        Intercect,
        AND = And,
        OR = Or
    }
}
