namespace garsaNex.UI.Config.Native
{
    /// <summary>
    /// Only makes the namespace exist: 003's CustomPropertySelector.xaml.cs imports it but uses nothing from it.
    /// </summary>
    internal static class NativeNamespace
    {
    }
}
