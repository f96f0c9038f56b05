// Stand-in for WPF's System.Windows.ThemeInfoAttribute, loaded only in the client tests under Mono (which has no WPF):
// where an assembly keeps its theme and generic resource dictionaries.
namespace System.Windows
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
            ThemeDictionaryLocation = themeDictionaryLocation;
            GenericDictionaryLocation = genericDictionaryLocation;
        }

        public ResourceDictionaryLocation ThemeDictionaryLocation { get; private set; }

        public ResourceDictionaryLocation GenericDictionaryLocation { get; private set; }
    }
}
