namespace garsaNex.UI.Services
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' PivotEditorTupleSelector.xaml.cs imports it but uses nothing from it.
    /// </summary>
    internal static class ServicesNamespace
    {
    }
}
