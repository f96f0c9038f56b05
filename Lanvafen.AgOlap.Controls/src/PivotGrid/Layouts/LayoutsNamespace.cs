namespace Lanvafen.AgOlap.Controls.PivotGrid.Layouts
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' DrillByControl imports it but uses nothing from it.
    /// </summary>
    internal static class LayoutsNamespace
    {
    }
}
