/*
 * Numeric comparisons 0 to 9; names match LabelFilterTypes but numbers differ (Between is 6 here,
 * 12 there), and BetweenEx aliases BetweenNotIncluding, 7.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum ValueFilterTypes
    {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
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
