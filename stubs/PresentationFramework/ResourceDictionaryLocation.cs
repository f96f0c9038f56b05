// Stand-in for WPF's System.Windows.ResourceDictionaryLocation, loaded only in the client tests under Mono (which has
// no WPF): the argument type of ThemeInfoAttribute.
namespace System.Windows
{
    public enum ResourceDictionaryLocation
    {
        None,
        SourceAssembly,
        ExternalAssembly
    }
}
