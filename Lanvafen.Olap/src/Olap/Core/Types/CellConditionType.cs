namespace Lanvafen.Olap.Core.Types
{
    /// <summary>
    /// How a cell condition compares a cell's value with its values: Between and NotBetween take
    /// both bounds in, the NotIncluding kinds leave them out.
    /// </summary>
    public enum CellConditionType
    {
        None = 0,
        Equal = 1,
        NotEqual = 2,
        Between = 3,
        NotBetween = 4,
        Less = 5,
        Greater = 6,
        GreaterOrEqual = 7,
        LessOrEqual = 8,
        BetweenNotIncluding = 9,
        NotBetweenNotIncluding = 10
    }
}
