namespace garsaNex.UI.Config.Native
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' CustomPropertySelector.xaml.cs imports it but uses nothing from it.
    /// </summary>
    internal static class NativeNamespace
    {
    }
}
