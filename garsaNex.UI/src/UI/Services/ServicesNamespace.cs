namespace garsaNex.UI.Services
{
    /// <summary>
    /// Only makes the namespace exist: 003's PivotEditorTupleSelector.xaml.cs imports it but uses nothing from it.
    /// </summary>
    internal static class ServicesNamespace
    {
    }
}
