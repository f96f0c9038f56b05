namespace garsaNex.XamlCore.Services
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' PivotEditorGridCellControl.cs imports it; nothing it uses is known
    /// to live here.
    /// </summary>
    internal static class ServicesNamespace
    {
    }
}
