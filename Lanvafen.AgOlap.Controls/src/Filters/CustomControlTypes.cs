/*
 * Five custom control kinds; None is first, so it is the default value.
 */
namespace Lanvafen.AgOlap.Controls.Filters
{
    public enum CustomControlTypes
    {
        None,
        Delete,
        Clear,
        AddOperation,
        AddOperand
    }
}
