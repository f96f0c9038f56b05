/*
 * Filter kinds 0 to 2; Top, Value and Label are short aliases.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum FilterFamilyTypes
    {
        TopFilter,
        ValueFilter,
        LabelFilter,
        Top = TopFilter,
        Value = ValueFilter,
        Label = LabelFilter
    }
}
