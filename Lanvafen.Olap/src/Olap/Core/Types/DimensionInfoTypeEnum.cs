/*
 * Dimension kinds; an unset field reads as Unknown, value 0.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum DimensionInfoTypeEnum
    {
        Unknown,
        Time,
        Measures,
        Other
    }
}
