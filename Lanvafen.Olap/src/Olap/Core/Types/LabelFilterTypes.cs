/*
 * Label comparisons numbered 0 to 15; the names after NotBetweenNotIncluding are aliases that
 * reuse those values, so BetweenEx is 13, the same as BetweenNotIncluding.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum LabelFilterTypes
    {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        BeginWith,
        NotBeginWith,
        EndWith,
        NotEndWith,
        Contain,
        NotContain,
        Between,
        BetweenNotIncluding,
        NotBetween,
        NotBetweenNotIncluding,
        LessThan = Less,
        LessThanOrEqual = LessOrEqual,
        GreaterThan = Greater,
        GreaterThanOrEqual = GreaterOrEqual,
        BetweenEx = BetweenNotIncluding,
        NotBetweenEx = NotBetweenNotIncluding
    }
}
