namespace Lanvafen.AgOlap.Controls.MdxDesigner.CalculatedMembers
{
    /// <summary>
    /// The stored layout of the custom calculations of a query designer. Stored content is told
    /// apart by the name of this type.
    /// </summary>
    public class CustomCalculationLayout
    {
    }
}
