namespace garsaNex.XamlCore.Services
{
    /// <summary>
    /// Only makes the namespace exist: 003's PivotEditorGridCellControl.cs imports it; nothing it uses is known
    /// to live here.
    /// </summary>
    internal static class ServicesNamespace
    {
    }
}
